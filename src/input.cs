using UnityEngine;

/// <summary>
/// An empty plain class; since it does not derive from MonoBehaviour, Unity never calls Start or
/// Update.
/// </summary>
public class input {
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
