/*
 * Switches the background music when the player enters this trigger; if several flags are set,
 * main wins over woods and woods over castle.
 */
using UnityEngine;

public class SwitchBackgroundMusic : MonoBehaviour {

	public bool ToMainTheme;
	public bool ToWoodsTheme;
	public bool toCastleTheme;

	void Start () {
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("Player"))
		{
			if(ToMainTheme)
			{
				GameSystem.Instance.soundSystem.PlayMainTheme();
			}
			else if(ToWoodsTheme)
			{
				GameSystem.Instance.soundSystem.PlayWoodsTheme();
			}	
			else if(toCastleTheme)
			{
				GameSystem.Instance.soundSystem.PlayCastleTheme();
			}	
		}
	}

	void Update () {
	
	}
}
