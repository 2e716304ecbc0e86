/*
 * Inspector settings read by DestructableController when an ObjectGen part breaks off.
 */
using UnityEngine;

public class DestructionParameter : MonoBehaviour {

	public float bounce = 0.0f;
	public bool randomRotation = false;
	public float dyingSpeed = 0.3f;

	void Start () {

	}
	
	void Update () {
	
	}
}
