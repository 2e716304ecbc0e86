/*
 * Animates one body part by swapping its mesh and texture. At Start it looks up a FrameSheet by
 * spriteName through GameSystem. Update then steps the active animation about ten times a second,
 * and FixedUpdate lowers a jump offset back to the resting position. Each frame change is passed
 * on to child CuboldBase parts, so a parent part drives the parts attached to it.
 */
using UnityEngine;

public class CuboldBase : MonoBehaviour {

	public string spriteName;
	public string frame;
	public string fixPoint;
	public bool  instantDeath;

	public string spawningItem;
	public int    spawningProp;

	/// <summary>
	/// Animation to switch to once the current one wraps; an empty string means keep looping.
	/// </summary>
	private string NextAnimationName  = string.Empty;
	private float counter;
	private float frameId;
	private FrameSheet activeFrameSheet;
	private FrameAnimation activeAnimation;
	private int activeFrameId;
	private float JumpOffset;
	private Vector3 originalLocalPos;
	private Material ownMaterial;

	
	void Awake () {
		
	}

	/// <summary>
	/// Offsets add up, so several calls stack into a higher jump; FixedUpdate brings the total back
	/// down to zero.
	/// </summary>
	public void AddJumpVal(float v) {
		JumpOffset += v;
	}

	
	void Start () {
		JumpOffset = 0.0f;
		frameId = 0.0f;
		counter = 0.0f;
		activeFrameSheet = GameSystem.Instance.getFrameSheet(spriteName);
		// The resting position captured here is the base for both the jump offset and
		// resetLocalPosition.
		originalLocalPos = transform.localPosition;
		if(activeFrameSheet == null) {
			Debug.Log("ERROR: Could not load FrameSheet for '"+spriteName+"'!");
		}
	}

	
	public void resetLocalPosition() {
		transform.localPosition = originalLocalPos;
	}
	
	public void resetFromEditor() {
		// Rerunning Start reloads the sheet and clears the counters before the inspector's frame
		// is shown.
		Start();
		changeFrame(frame);
	}

	public void ChangeObject(string newName) {
		// The active animation is kept, so its frame names are looked up in the new sheet from the
		// next step on.
		activeFrameSheet = GameSystem.Instance.getFrameSheet(newName);
	}
	
	public void changeNextAnimation(string nextAnim) {
		NextAnimationName = nextAnim;
	}

	public void changeAnimation(string animName) {
		if(activeFrameSheet == null) {
			Debug.Log("ERROR, no sheet?:"+gameObject.name);
			return;
		}
		if(activeAnimation != null) {
			// Asking again for the animation already playing returns here, so repeated calls don't
			// restart it at frame 0.
			if(activeAnimation.getName() == animName) {
				return;
			}
		}

		// An unknown name leaves activeAnimation null, and Update then stops stepping frames.
		activeAnimation = activeFrameSheet.getAnimation(animName);
		if(activeAnimation != null) {
			changeFrame(activeAnimation.getFrame(0));
			activeFrameId=0;
		}
		
	}


	public void changeFrame(string frameN, IntVector2 offset) {
		changeFrame(frameN);	
	}
	
	public void changeFrame(string frameN) {
		if(activeFrameSheet == null) {
			return;		
		}
		
		MeshFrame frame = activeFrameSheet.GetFrame(frameN);
		if(frame != null) {

			GetComponent<MeshFilter>().mesh = frame.getMesh();
			if(GetComponent<Renderer>().sharedMaterial != null) {
				// The shared material is copied once into ownMaterial and reused afterwards, so
				// setting a texture changes only this renderer and not others that share the
				// original.
				Material mat = GetComponent<Renderer>().sharedMaterial == ownMaterial ? ownMaterial : new Material(GetComponent<Renderer>().sharedMaterial);
				mat.mainTexture = frame.getTexture();
				GetComponent<Renderer>().sharedMaterial = ownMaterial = mat;
			}
			
			// The local frame shadows the field; child parts whose fixPoint is set get that fix
			// point from this frame.
			foreach (Transform child in transform) {
				CuboldBase scr = child.gameObject.GetComponent<CuboldBase>();
				if(scr!= this) {
					if(scr.fixPoint.Length>0) {
						IntVector2 fixP = frame.GetFixpoint(scr.fixPoint);
						scr.changeFrame(frameN, fixP);
					} else {
						scr.changeFrame(frameN);
					}
				}
			}
		}
	}
	
	void FixedUpdate (){
		if(JumpOffset > 0.0f) {
			// The offset drops by 80 units per second; with a 0.02 s fixed step an offset of 8
			// falls by 1.6 each step and reaches 0 after 5 steps.
			JumpOffset -= 1.0f * Time.deltaTime * 80;
			if(JumpOffset < 0.0f) {
				JumpOffset = 0.0f;
			}
			float val = originalLocalPos.y + JumpOffset;
			transform.localPosition = new Vector3(originalLocalPos.x, 
			                                         val, 
			                                         originalLocalPos.z);
		}
	}

	void Update () {
		counter += Time.deltaTime;
		// The counter is reset to 0 rather than reduced by 0.1, so any overshoot is dropped and
		// playback runs at just under 10 frames per second.
		if(activeAnimation != null && counter > 0.1f) {
			counter = 0.0f;
			activeFrameId++;
			// At the end the animation loops, or the queued animation starts once and the queue is
			// cleared.
			if(activeFrameId >= activeAnimation.getFrameCount()) {
				activeFrameId = 0;
				if(NextAnimationName.Length > 0) {
					changeAnimation (NextAnimationName);		
					NextAnimationName = string.Empty;
				}
			} 
			// changeAnimation may have set activeAnimation to null for an unknown name.
			if(activeAnimation != null)
				changeFrame(activeAnimation.getFrame(activeFrameId));
		}
	}
}
