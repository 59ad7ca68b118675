/*
 * Sets up and runs one race. Start loads music, shuffles opponent names, drops the start points
 * onto terrain, spawns the selected player car and the AI opponents, registers every controller in
 * playerList and gives each one a reference back to this object. initRace then plays a timed
 * camera countdown through a chain of Invoke calls that ends with every car starting to race. Cars
 * call back for tuning values, UI updates and their race position, and call raceComplete, which
 * records the result and unlocks tracks and cars in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class gameController : MonoBehaviour
{
	public GameObject thePlayer;
	public ArrayList playerList;
	public CarCamera theCamScript;
	public GameObject theCam;
	private GameObject aPlayer;
	private int myPos;
	private main_car_controller car1;
	private main_car_controller car2;
	private GameObject[] startpoint;
	private int playerStartPoint;
	public inGameUI gameUI;
	private string timeString;
	private int localPlayerRacePosition;
	private string[] playerNames;
	private GameObject radarParent;
	public bool raceDone;
	
	public float suspensionDamp = 250;
	public float suspensionForce = 40;
	public float roadWidth = 2;
	public float defaultWheelGrip = 6.5f;
	public int totalLaps = 4;
	public int numberOfPlayers = 6;
	
	public bool _isNightLevel = false;
	
	private void OnGUI() {
		if(raceDone){return;}
	}
	
	public float getRoadWidth() {
		return roadWidth;
	}
	
	public float getWheelGrip() {
		return defaultWheelGrip;
	}
	
	public bool isNightLevel() {
		return _isNightLevel;
	}
	
	public float getSuspensionDamp() {
		return suspensionDamp;
	}
	
	public float getSuspensionForce() {
		return suspensionForce;
	}
	
	public void setWrongWay(bool isWrong) {
		gameUI.setWrongWay(isWrong);
	}
	
	public void updateTimeString(string theTime) {
		gameUI.updateTimer(theTime);
	}
	
	private void fader() {
		// Invoked half a second after Start, so the main camera fades in once setup has run.
		Camera.main.gameObject.SendMessage("fadeIn");
	}
	
	void Start () {
		Invoke("fader", 0.5f);
		Object.Instantiate(Resources.Load("music/track1"));
		GameObject mapCam = GameObject.Find("MapCaptureCamera");
		if(mapCam)
		{
			mapCam.active = false;
		}
		radarParent = GameObject.FindWithTag("radar_parent");
		// Eleven driver names; opponents take the entry at their start slot index.
		playerNames = new string[11];
		playerNames[0] = "Sid Angry";
		playerNames[1] = "Page Turner";
		playerNames[2] = "Will Red";
		playerNames[3] = "Ethan Spark";
		playerNames[4] = "Robin Good";
		playerNames[5] = "Sue Burrow";
		playerNames[6] = "Ford Egsort";
		playerNames[7] = "Annie Breated";
		playerNames[8] = "Ted Bear";
		playerNames[9] = "Lou Sir";
		playerNames[10] = "Jimbo Block";
		string tempS = string.Empty;
		int s1 = 0;
		int s2 = 0;
		// Eleven random swaps. The int Random.Range excludes its upper bound, so only indices 0 to
		// 9 take part in a swap.
		for(int i=0; i<11; i++)
		{
			s1 = Random.Range(0, 10);
			s2 = Random.Range(0, 10);
			if(s1 != s2)
			{
				tempS = playerNames[s1];
				playerNames[s1] = playerNames[s2];
				playerNames[s2] = tempS;
			}
		}
		raceDone = false;
		playerList = new ArrayList(4);
		
		//-------MAKE SURE START PLACES ARE ON TERRAIN -------
		RaycastHit hit;
		// Layer mask 256 is bit 8, so the raycast hits only colliders on layer 8.
		int terrainLayer = 256;
		for (int i=0; i<numberOfPlayers; i++)
		{
			Transform theLoc = GameObject.Find("start"+(i+1)).transform;
		   	// Casts down from 340 units above each start marker, up to 850 units, and lifts the
		   	// marker to one unit above the hit so cars spawn on the ground. A marker with nothing
		   	// below it keeps its position. Objects start1 to startN must exist for
		   	// numberOfPlayers.
		   	if (Physics.Raycast(theLoc.position + (Vector3.up * 340) , -Vector3.up, out hit, 850, terrainLayer))
		   	{
		   		theLoc.position = hit.point + Vector3.up;
		   	}
		}
		//-------MAKE SURE START PLACES ARE ON TERRAIN -------
		
		startpoint = new GameObject[6];
		// Six start points are stored, and the opponent loop indexes this array by slot, so
		// numberOfPlayers must not exceed 6.
		startpoint[0] = GameObject.Find("start1");
		startpoint[1] = GameObject.Find("start2");
		startpoint[2] = GameObject.Find("start3");
		startpoint[3] = GameObject.Find("start4");
		startpoint[4] = GameObject.Find("start5");
		startpoint[5] = GameObject.Find("start6");
		
		// The human player takes slot 4 (start5); the opponent loop skips this slot.
		playerStartPoint = 4;
		int currentCarNum = PlayerPrefs.GetInt("selectedCarNum");
		// A missing pref reads as 0, so this falls back to car_1.
		if(currentCarNum<1)
		{
			currentCarNum = 1;
		}
		thePlayer = (GameObject)Instantiate(Resources.Load("cars/car_"+currentCarNum));
		
		statReporter.stat_carSelect(currentCarNum);
		statReporter.stat_trackSelect(Application.loadedLevel);
		
		thePlayer.transform.position = startpoint[playerStartPoint].transform.position;
		thePlayer.transform.rotation = startpoint[playerStartPoint].transform.rotation;
		main_car_controller carControl = (main_car_controller)thePlayer.GetComponent("main_car_controller");
		playerList.Add(carControl);
		int currentTrack = PlayerPrefs.GetInt("currentTrack");
		
		int playerKm = 2100;
		if(currentTrack == 0 || currentTrack == 2) {
			playerKm += 500;
		}
		
		carControl.setTorque(1600);
		// The listener goes on the player car; raceComplete disables it when the local player
		// finishes.
		theListen = (AudioListener)thePlayer.AddComponent("AudioListener");
		carControl.setAIControl(false);
		
		carControl.setDriverName(statReporter.server_getPlayerName());
		int theTran = PlayerPrefs.GetInt("gearbox1");
		if(theTran == 0) {
			carControl.setTransmission(false);
		}
		else {
			carControl.setTransmission(true);
		}
		
		theCamScript.setTarget(thePlayer.transform);
		
		if(null != radarParent)
		{
			// SendMessage is only sent if an object tagged radar_parent was found.
			radarParent.SendMessage("setRadarTarget", thePlayer.transform);
		}
		
		/************This is opponents********************************/
		for(int i=0; i<numberOfPlayers; i++) {
			if(i != playerStartPoint) {
				// Opponents get a random body from car_1 to car_5, since the int upper bound is
				// excluded.
				aPlayer = (GameObject)Instantiate(Resources.Load("cars/car_"+Random.Range(1,6)));
					aPlayer.transform.position = startpoint[i].transform.position;
				aPlayer.transform.rotation = startpoint[i].transform.rotation;
				aPlayer.name = "player_"+i;
				carControl = (main_car_controller)aPlayer.GetComponent("main_car_controller");
				playerList.Add(carControl);
				
				playerKm = 1600 + (i*50);
				if(currentTrack == 0 || currentTrack == 2) {
					playerKm -= 200;
				}
				
				carControl.setTorque(1700);
				
				carControl.setAIControl(true);
				carControl.setTransmission(false);
				carControl.setDriverName(playerNames[i]);
				
				// Odd slots 1, 3 and 5 get setTrack(2) and the other opponents keep setTrack(1),
				// which splits opponents between two values.
				carControl.setTrack(1);
				switch(i)
				{
				case 1:
					carControl.setTrack(2);
					break;
				case 3:
					carControl.setTrack(2);
					break;
				case 5:
					carControl.setTrack(2);
					break;
				}
				
				//radar
				GameObject theBlob = (GameObject)Instantiate(Resources.Load("mapBlobs/blob_opponent"));
				// Each opponent gets its own radar blob that tracks it.
				theBlob.SendMessage("setRadarTarget", aPlayer);
			}
		}
		/************This is opponents********************************/
		//gets runs after all setup
		foreach (main_car_controller car in playerList) {
			car.setGameController(this);
			car.setTotalRaceLaps(totalLaps);
		}
		
		//set starting gui laps
		gameUI.setTotalLaps(totalLaps);
		gameUI.setRaceComplete(false);
		//set total players
		gameUI.setTotalPlayers(numberOfPlayers);
		
		Debug.Log("numberOfPlayers="+numberOfPlayers);
		
		initRace();
	}
	
	public int getRacePosition(main_car_controller car1) {
	    // Starts at last place and moves up one for each other car this car is ahead of: a higher
	    // lap; the same lap and a higher node; the same node with a smaller getNodeDist; or the
	    // same lap with its lap done while the other car's is not. With six players and three cars
	    // beaten, the result is 3.
	    myPos = numberOfPlayers;
	    for (int i=0; i<numberOfPlayers; i++) {
	        bool isPosBehind = false;
	        // Reads the first numberOfPlayers entries of playerList, which Start fills with that
	        // many controllers.
	        car2 = (main_car_controller)playerList[i];
	        if(car1 != car2) {
		        if(car1.getCurrentLap() > car2.getCurrentLap()) {
		            isPosBehind = true;
		        }        
		        if(car1.getCurrentLap()==car2.getCurrentLap() && car1.getNode() > car2.getNode()) {
		            isPosBehind = true;
		        }
		        if(car1.getCurrentLap()==car2.getCurrentLap() && car1.getNode() == car2.getNode() && car1.getNodeDist() < car2.getNodeDist())
		        {
		            isPosBehind = true;
		        }
		        if(car1.getCurrentLap()==car2.getCurrentLap() && car1.isLapDone() && !car2.isLapDone()) {
		        	isPosBehind = true;
		        }
	                
	        if(isPosBehind) {
	            myPos--;
	        }
	        }
	    }
	    // Only the local human car updates the stored position and the UI readout.
	    if(!car1.isAI()) 
	    {
	    	if(car1.isLocal)
	    	{
	        	localPlayerRacePosition = myPos;
	    		gameUI.setPlayer1Pos(myPos);
	    	}
	    }
	    return myPos;
	}
	public int getLocalPlayerRacePosition ()
	{
		return localPlayerRacePosition;
	}

	private void readyToRace ()
	{
		foreach (main_car_controller car in playerList) {
			car.startRacing();
		}
	}

	public void initRace ()
	{
		raceDone = false;
		// Camera type 999 plus the second camera theCam run the intro; showOne switches theCam off
		// and sets type 0.
		theCamScript.setCamType(999);
		theCam.camera.fieldOfView = Camera.main.fieldOfView;
		// Places theCam at an offset from the player and sends it a second position through
		// setTargetPos.
		theCam.transform.position = thePlayer.transform.position + new Vector3(52,4,-26);
		theCam.transform.LookAt(thePlayer.transform.position);
		targPos = thePlayer.transform.position + new Vector3(42,8,-26);
		theCam.SendMessage("setTargetPos", targPos);
		theCam.SendMessage("setLookAt", thePlayer.transform.position + new Vector3(0,0.5f,0));
		// Countdown chain: startCountdown runs after 2 s and shows 3, showThree runs 2 s later and
		// shows 2, showTwo runs 2 s later and shows 1, and showOne runs 1.5 s later, shows GO! and
		// starts the cars. That is about 7.5 s after this call.
		Invoke("startCountdown", 2);
		gameUI.showMessage("GET READY");
		theCam.SendMessage("fadeIn");	
	}

	private Vector3 targPos;
	
	public void startCountdown ()
	{
		Invoke("showThree", 2);
		theCam.transform.position = thePlayer.transform.position + (thePlayer.transform.forward * 4) + (thePlayer.transform.right * 4) + new Vector3(1,5,0);
		theCam.transform.LookAt(thePlayer.transform.position);
		targPos = thePlayer.transform.position + (thePlayer.transform.forward * 4) + (thePlayer.transform.right * 1) + new Vector3(1,1,0);
		theCam.SendMessage("setTargetPos", targPos);
		gameUI.showMessage("3");
		theCam.SendMessage("fadeIn");
	}

	private void showThree ()
	{
		Invoke("showTwo", 2);
		theCam.transform.position = thePlayer.transform.position + (thePlayer.transform.forward * -4) + (thePlayer.transform.right * 4) + new Vector3(1,2,0);
		theCam.transform.LookAt(thePlayer.transform.position);
		targPos = thePlayer.transform.position + (thePlayer.transform.forward * 4) + (thePlayer.transform.right * 4) + new Vector3(1,2,0);
		theCam.SendMessage("setTargetPos", targPos);
		gameUI.showMessage("2");
		theCam.SendMessage("fadeIn");
	}

	private void showTwo ()
	{
		Invoke("showOne", 1.5f);
		gameUI.showMessage("1");
		theCam.transform.position = thePlayer.transform.position + new Vector3(5,3,5);
		theCam.transform.LookAt(thePlayer.transform.position);
		targPos = thePlayer.transform.position + (thePlayer.transform.forward * 4) + (thePlayer.transform.right * 2) + new Vector3(1,1,0);
		theCam.SendMessage("setTargetPos", targPos);
		theCam.SendMessage("fadeIn");
	}

	private void showOne ()
	{
		// Cars start before the intro camera is switched off.
		showGo();
		gameUI.showMessage("GO!");
		Camera.main.gameObject.SendMessage("fadeIn");
		theCam.gameObject.active = false;
		theCamScript.setCamType(0);
	}

	private void showGo ()
	{
		readyToRace();
	}
	
	private AudioListener theListen;
	public void updateLaps(int aNum) {
		gameUI.setLap(aNum);
	}
	
	public void raceComplete(string aName, bool isAI) {
		
		// Every finisher, AI or not, is added to the results; the returned place is only used for
		// the local player.
		int theRacePosition = gameUI.addPlayerToResults(aName);
		if(isAI) {
			return;
		}
		// theListen is assigned in Start, so Start must have run before this point.
		theListen.enabled = false;
		
		localPlayerRacePosition = theRacePosition;
		raceDone = true;
		//show end game UI
		theCamScript.setCamType(5);
		gameUI.setRaceComplete(true);
		//do prefs:
		int thisTrack = PlayerPrefs.GetInt("currentTrack");
		Debug.Log("thisTrack pref returned "+thisTrack+" *************************");
		//check for topPos
		int lastTopPos = PlayerPrefs.GetInt("trackTopPos"+thisTrack);
		// A stored 0 means no finish has been recorded yet; a lower place number is better, so 2
		// replaces 3.
		if(localPlayerRacePosition < lastTopPos || lastTopPos == 0 )
		{
			PlayerPrefs.SetInt("trackTopPos"+thisTrack, localPlayerRacePosition);
		}
		
		statReporter.stat_finishedPlace(localPlayerRacePosition, thisTrack);
		
		//FOR TRACK
		//so if place < 4 then they win, so unlock next one...
		// trackLock + track num = 1 unlocked
		if(localPlayerRacePosition < 4) {
			Debug.Log("TOP 3 FINISH! UNLOCKING NEXT TRACK...");
			int totalTracks = PlayerPrefs.GetInt("totalTracks");
			if(thisTrack < totalTracks) {
				int nextTrack = thisTrack + 1;
				int isUnlocked = PlayerPrefs.GetInt("trackLock"+nextTrack);
				if(isUnlocked !=1)
				{
					gameUI.showNewTrack = true;
					PlayerPrefs.SetInt("trackLock"+nextTrack, 1);
					Debug.Log("UNLOCKED TRACK "+nextTrack);
				}
			}
		}
		
		//FOR CAR
		if(localPlayerRacePosition == 1) {
			Debug.Log("RACE WON! UNLOCKING NEXT CAR...");
			int totalCarsPref = PlayerPrefs.GetInt("totalTracks");
			if(thisTrack < totalCarsPref) {
				int nextTrack = thisTrack + 1;
				int isUnlocked = PlayerPrefs.GetInt("carLock"+nextTrack);
				if(isUnlocked !=1)
				{
					gameUI.showNewCar = true;
					PlayerPrefs.SetInt("carLock"+nextTrack, 1);
					Debug.Log("UNLOCKED CAR "+nextTrack);
				}
			}
		}
	}
	
	public void setSpeed(float aNum, int aGear) {
		// Speed is truncated to an int for the UI.
		gameUI.setSpeed((int)aNum, aGear);
	}
}
