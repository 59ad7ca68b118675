using UnityEngine;

public class resetCube : MonoBehaviour {

	void Start () {

		// Becomes an invisible trigger at start, so objects pass through it.
		collider.isTrigger = true;
		renderer.enabled = false;
		gameObject.layer = 9; //Avoid hitting player with raycast
		
	}
}
