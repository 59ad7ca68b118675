/*
 * Shows the renderer only while at least one collider overlaps this trigger, by counting entries
 * and exits.
 */
using UnityEngine;

public class ToggleObjectTrigger : MonoBehaviour {

	private int collidersInside;

	void Awake () {

		renderer.enabled = false;
		
	}

	void OnTriggerEnter () {

		collidersInside++;
		renderer.enabled = true;
		
	}

	void OnTriggerExit () {

		collidersInside--;
		renderer.enabled = collidersInside > 0;
		
	}
}
