/*
 * Plays background music as intro-then-loop pairs for three themes, plus one looping intro track.
 * Each Play method returns if its theme is already flagged, fades out whatever else is flagged,
 * and starts its intro. Update starts the matching loop once that intro stops. FadeOtherOut clears
 * the flags at once and leaves coroutines to lower the volumes over two seconds before stopping
 * the sources.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class SoundSystem : MonoBehaviour {

	public AudioMixer backgroundMixer;
	public AudioMixerSnapshot[] snapshots;
	public float[] weights;

	public AudioSource ThemeIntro;
	public AudioSource ThemeLoop;

	bool ThemeIntroPlaying;
	bool ThemePlaying;

	public AudioSource WoodsIntro;
	public AudioSource WoodsLoop;

	bool WoodsIntroPlaying;
	bool WoodsPlaying;

	public AudioSource CastleIntro;
	public AudioSource CastleLoop;
	
	bool CastleIntroPlaying;
	bool CastlePlaying;

	public AudioClip sound_jump;
	public AudioClip sound_die;
	public AudioClip sound_jumpend;
	public AudioClip sound_collect;
	public AudioClip sound_attackSword;
	public AudioClip sound_attackClub;
	public AudioClip sound_takeDamage;
	public AudioClip sound_heal;

	public AudioSource IntroLoop;
	bool IntroPlaying = false;

	void Start () {
	}

	/// <summary>
	/// Volume falls linearly from 1 to 0 over 2 s; after 0.5 s, for example, it is 0.75. If the
	/// same theme is flagged as playing again mid-fade, the coroutine quits and leaves the sources
	/// running, because the Play method already reset their volume to 1.
	/// </summary>
	IEnumerator FadeSourceOut(AudioSource intro, AudioSource loop)
	{
		float timer = 0.0f;
		while (timer < 2.0f) {
			float val = timer / 2.0f; 
			if(intro != null)
				intro.volume = 1.0f - val;
			loop.volume = 1.0f - val; 
			yield return 0;
			if ((loop == ThemeLoop && ThemePlaying) || (loop == WoodsLoop && WoodsPlaying) || (loop == CastleLoop && CastlePlaying) || (loop == IntroLoop && IntroPlaying))
				yield break; // the theme was started again: leave it playing
			timer += Time.deltaTime;
		} 
		if(intro != null)
			intro.Stop ();
		loop.Stop ();
	}

	public void PlayMainTheme()
	{
		if (ThemePlaying)
			return;
		FadeOtherOut ();
		// Volumes are reset because an earlier fade may have left them below 1.
		ThemeIntro.Play (44100);
		ThemeIntro.volume = 1.0f;
		ThemeLoop.volume = 1.0f;
		ThemeIntroPlaying = true;
		ThemePlaying = true;
	}

	public void PlayWoodsTheme()
	{
		if (WoodsPlaying)
			return;

		FadeOtherOut ();
		WoodsIntro.Play (44100);
		WoodsIntro.volume = 1.0f;
		WoodsLoop.volume = 1.0f;
		WoodsIntroPlaying = true;
		WoodsPlaying = true;
	}

	public void PlayCastleTheme()
	{
		if (CastlePlaying)
			return;

		FadeOtherOut ();
		CastleIntro.Play (44100);
		CastleIntro.volume = 1.0f;
		CastleLoop.volume = 1.0f;
		CastleIntroPlaying = true;
		CastlePlaying = true;
	}

	public void PlayIntroTheme()
	{
		if (IntroPlaying)
			return;

		FadeOtherOut ();
		IntroLoop.Play ();
		IntroLoop.volume = 1.0f;
		IntroPlaying = true;
	}

	public void FadeOtherOut()
	{
		if (ThemePlaying) {
			StartCoroutine(FadeSourceOut(ThemeIntro, ThemeLoop));
			ThemePlaying = false;
			ThemeIntroPlaying = false;
		}
		if (WoodsPlaying) {
			StartCoroutine(FadeSourceOut(WoodsIntro, WoodsLoop));
			WoodsPlaying = false;
			WoodsIntroPlaying = false;
		}
		if (CastlePlaying) {
			StartCoroutine(FadeSourceOut(CastleIntro, CastleLoop));
			CastlePlaying = false;
			CastleIntroPlaying = false;
		}
		if (IntroPlaying) {
			StartCoroutine(FadeSourceOut(null, IntroLoop));
			IntroPlaying = false;
		}
	}

	/// <summary>
	/// Weights pair with snapshots by index: true gives snapshot 1 full weight and false gives
	/// snapshot 0 full weight, switching instantly. Both arrays need at least two entries.
	/// </summary>
	public void ChangeToMenue(bool toMenue)
	{
		if (toMenue) {
			weights [0] = 0.0f;
			weights [1] = 1.0f;
			backgroundMixer.TransitionToSnapshots (snapshots, weights, 0.0f);
		} else {
			weights [0] = 1.0f;
			weights [1] = 0.0f;
			backgroundMixer.TransitionToSnapshots (snapshots, weights, 0.0f);
		}
	}
	void Update () {
		// Polled each frame: once the intro has stopped the loop starts, and clearing the flag
		// makes this happen only once per Play.
		if (ThemeIntroPlaying) { //swtich driven by time
			if (!ThemeIntro.isPlaying) {
				ThemeLoop.Play ();
				ThemeIntroPlaying = false;
			}
		} 

		if (WoodsIntroPlaying) { //switch driven by time
			if (!WoodsIntro.isPlaying) {
				WoodsLoop.Play ();
				WoodsIntroPlaying = false;
			}
		} 

		if (CastleIntroPlaying) { //switch driven by time
			if (!CastleIntro.isPlaying) {
				CastleLoop.Play ();
				CastleIntroPlaying = false;
			}
		} 

	}
}
