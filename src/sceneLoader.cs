/*
 * Shows a loading screen with a percentage while a streamed level downloads, then loads that
 * level. LoadLevel is ignored once a download has begun; otherwise it shows the screen, and a 0.1
 * second Invoke sets the flag that lets Update poll progress every frame.
 */
using UnityEngine;

public class sceneLoader : MonoBehaviour {

	public GUIText progressText;
	public GameObject loadingScreen;
	
	private float percentageLoaded;
	private int displayLoad;
	private string currentLevelLoading;
	private bool isDownloading;
	
	void Start () {

		progressText.text = string.Empty;
		isDownloading = false;
		loadingScreen.SetActiveRecursively(false);
		
	}
	
	public void LoadLevel (string whichLevel) {
	
		if (isDownloading == true) {
			return;
		}
		
		loadingScreen.SetActiveRecursively(true);
		currentLevelLoading = whichLevel;
		Invoke("startLoad", 0.1f);
	}
	
	void startLoad () {

		isDownloading = true;
		
	}

	void Update () {
		if (isDownloading == true) {

			// Stream progress runs from 0 to 1, so 0.456 becomes 45.6, which is truncated and
			// shown as 45%.
			percentageLoaded = Application.GetStreamProgressForLevel(currentLevelLoading) * 100;
			displayLoad = (int) percentageLoaded;
			progressText.text = displayLoad.ToString() + "%";
			//If the scene has been loaded, we draw 100% before letting Unity load it
			if (Application.CanStreamedLevelBeLoaded(currentLevelLoading) == true) {

				progressText.text = "100%";
				Application.LoadLevel(currentLevelLoading);
				
			}
			
		}
	}
}
