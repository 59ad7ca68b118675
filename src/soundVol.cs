/*
 * Sets the attached audio volume once at start to the stored SFXVOL integer plus offsetVol.
 */
using UnityEngine;

public class soundVol : MonoBehaviour {
	
	
	public float offsetVol;
	private float theVol;
	void Start () {
		updateVol();
	}
	
	private void updateVol() {
		
		theVol = PlayerPrefs.GetInt("SFXVOL");
		audio.volume = theVol+offsetVol;
	}
}
