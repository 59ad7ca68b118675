/*
 * At Start, sets this object's active state from activeStateAtLoad.
 */
using UnityEngine;

public class setActiveStateDefault : MonoBehaviour {

	public bool activeStateAtLoad;
	
	void Start () {

		gameObject.active = activeStateAtLoad;
		
	}
}
