using UnityEngine;

/// <summary>
/// Renderer is visible only while some collider is inside this trigger.
/// </summary>
public class ToggleObjectTrigger : MonoBehaviour {

	void Awake () {

		renderer.enabled = false;
		
	}

	void OnTriggerEnter () {

		renderer.enabled = true;
		
	}

	void OnTriggerExit () {

		renderer.enabled = false;
		
	}
}
