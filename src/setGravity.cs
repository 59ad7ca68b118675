/*
 * At Start, replaces the scene-wide physics gravity with gravityValue.
 */
using UnityEngine;

public class setGravity : MonoBehaviour {

	public Vector3 gravityValue;
	
	void Start () {

		Physics.gravity = gravityValue;
		
	}
}
