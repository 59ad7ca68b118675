/*
 * Draws the race HUD and the end-of-race results with Unity's immediate-mode GUI, laid out on a
 * 1024x768 canvas that is scaled to the real screen. Other objects push state in through the
 * public setters (lap, positions, speed, gear, timer, messages), and OnGUI reads those fields
 * every frame to draw either the main menu or the HUD, chosen by theMenuState. Finishers are
 * recorded in order by addPlayerToResults. setRaceComplete hides the minimap and speedometer
 * camera and schedules nowReadyToShowResults six seconds later; from then on the results board
 * replaces the HUD.
 */
using UnityEngine;
[ExecuteInEditMode]
public class inGameUI : MonoBehaviour {
	public GUISkin gSkin;
	public GUISkin bigSkin;
	public GUISkin bigMessageSkin;
	public GUISkin resultsSkin;
	public GameObject miniMap;
	public GameObject resultsMenu;
	public GameObject theNeedle;
	public GameObject speedoCam;
	public Texture positionTitleTexture;
	public Texture timeTitleTexture;
	public Texture lapTitleTexture;
	public Texture vignette;
	public Texture wrongWay;
	public Texture raceCompleteBG;
	public gameController gameControl;
	private string theCurrentMessage;
	private int theLap;
	private int theTotalLaps;
	private bool raceComplete;
	private bool showWrongWay;
	private int theMenuState;
	private int player1Pos;
	private int player2Pos;
	private int theTotalPlayers;
	private int mySpeed;
	private int myGear;
	public Texture newCar;
	public Texture newTrack;
	public bool showNewTrack;
	public bool showNewCar;
	string timerString;
	private int finishedPlayers;
	private string[] resultBoard;
	private bool readyToShowResults;
	private Vector3 tempAngle;
	
	void Start() {
	// The cursor is hidden only in a built player, so it stays usable while working in the editor.
	if(Application.isEditor == false) {
			Screen.showCursor = false;
		}
		theLap = 1;
		showWrongWay = false;
		player1Pos = 1;
		player2Pos = 1;
		// Holds up to 11 finisher names, indexed by finishing order starting at 0.
		resultBoard = new string[11];
		// State 1 is the HUD, so a race view is drawn at once without passing through the main
		// menu.
		theMenuState = 1;
	}
	void OnGUI() {
		// Scales every rect by screen size over 1024x768; on a 2048x1536 screen a rect at (100,
		// 50) lands at (200, 100).
		GUI.matrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, 
			new Vector3(Screen.width / 1024.0f, Screen.height / 768.0f, 1));
		GUI.DrawTexture(new Rect(0, 0, 1024, 768), vignette);
		if(gSkin) {
			GUI.skin = gSkin;
		}
		switch(theMenuState) {
			case 0:
				drawMainMenu();
				break;
			case 1:
				drawHUD();
				break;
		}
		// The new-car and new-track badges appear only once results are ready, whatever the menu
		// state.
		if(showNewCar == true) {
			if(readyToShowResults == true) {
				GUI.DrawTexture(new Rect(730, 260, 128, 128), newCar);
			}
		}
		if(showNewTrack == true) {
			if(readyToShowResults == true) {
				GUI.DrawTexture(new Rect(730, 390, 128, 128), newTrack);
			}
		}
	}
	public void setMenuState(int aVal) {
		theMenuState = aVal;
	}
	public void setWrongWay(bool setWrong) {
		showWrongWay = setWrong;
	}
	private void startGame() {
		finishedPlayers = 0;
		theMenuState = 1;
		gameControl.initRace();
	}
	public void updateTimer(string aString) {
		timerString = aString;
	}
	private void drawMainMenu() {
		GUI.Label(new Rect(10, 440, 200, 50), "RACING");
		if(GUI.Button(new Rect(30, 500, 200, 30), "START")) {
			theMenuState = 1;
			startGame();
		}
		if(GUI.Button(new Rect(30, 530, 200, 30), "OPTIONS")) {
			theMenuState = 1;
			startGame();
		}
	}
	private void drawHUD() {
		if(raceComplete == false) {
			// text labels
			GUI.Label(new Rect(950, 50, 100, 90), "/"+theTotalLaps.ToString());
			GUI.Label(new Rect(125, 50, 270, 90), "/"+theTotalPlayers.ToString());
			GUI.Label(new Rect(852, 675, 170, 90), myGear.ToString());
			GUI.Label(new Rect(32, 220, 370, 90), timerString);
			if(showWrongWay == true) {
				GUI.DrawTexture(new Rect(310, 10, 416, 192), wrongWay);
			}
			GUI.DrawTexture(new Rect(0, 0, 256, 128), positionTitleTexture);
			GUI.DrawTexture(new Rect(0, 162, 256, 128), timeTitleTexture);
			GUI.DrawTexture(new Rect(896, 0, 128, 128), lapTitleTexture);
			// Equal only on the last lap, e.g. lap 3 of 3.
			if(theTotalLaps == theLap) {
				
				GUI.Label(new Rect(860, 175, 200, 90), "Final lap");
			}
			// If there is a message, show it
				if(theCurrentMessage != string.Empty) {
				if(bigMessageSkin) {
					GUI.skin = bigMessageSkin;
				}
				GUI.Label(new Rect(0, 0, 1024, 768), theCurrentMessage);
				}
				
			if(bigSkin) {
				GUI.skin = bigSkin;
			}
			GUI.Label(new Rect(675, 70, 270, 90), theLap.ToString());
			GUI.Label(new Rect(20, 70, 100, 90), player1Pos.ToString());
		} else {
			// show race results
			if(readyToShowResults == true) {
				// Checking the active flag means the deactivation calls run once, not on every
				// frame.
				if(miniMap.gameObject.active == true) {
					speedoCam.SetActiveRecursively(false);
					miniMap.SetActiveRecursively(false);
				}
			
				if(resultsSkin) {
					GUI.skin = resultsSkin;
				}
				GUI.DrawTexture(new Rect(0, 0, 1024, 768), raceCompleteBG);
				float offset_u;
				float offset_l;
				offset_u = -5; // moves up or down.
				offset_l = -60; // moves left or right
				// Rows are staggered diagonally: row i sits at x = 150 + 30i, y = 215 + 50i, so
				// the third row (i = 2) is at (210, 315).
				for(int i = 0; i < theTotalPlayers; i++) {
					if(i < finishedPlayers) {
						GUI.Label(new Rect(210+offset_l+i*30, 220+offset_u+i*50, 1024, 90), (i+1).ToString()+". "+resultBoard[i]);
					} else {
						GUI.Label(new Rect(210+offset_l+i*30, 220+offset_u+i*50, 1024, 90), (i+1).ToString()+". "+"STILL RACING...");
					}
				}
				if(bigMessageSkin) {
					GUI.skin = bigMessageSkin;
				}
			}
		}
		
	}
	/// <summary>
	/// Returns the 1-based finishing position: the first caller gets 1. The player total is re-read
	/// from gameControl on each call, and the count is incremented before the name is stored at
	/// index count - 1.
	/// </summary>
	public int addPlayerToResults(string aPlayerName) {
		theTotalPlayers = gameControl.numberOfPlayers;
		finishedPlayers++;
		if(finishedPlayers > theTotalPlayers) {
			return theTotalPlayers; // should never happen. it means we added too many players
		} else {
			resultBoard[finishedPlayers-1] = aPlayerName;
			return finishedPlayers;
		}
	}
	public void showMessage(string message) {
		theCurrentMessage = message;
		// Cancelling any pending clear restarts the two-second timer, so a new message is shown
		// for the full time.
		CancelInvoke("clearMessage");
		Invoke("clearMessage", 2);
	}
	public void setSpeed(int aNum, int aGear) {
		mySpeed = aNum;
		tempAngle = theNeedle.transform.eulerAngles;
		// Maps speed linearly to the needle's z rotation: speed 0 gives -31 degrees, and speed 50
		// gives 69 degrees.
		tempAngle.z = mySpeed*2-31;
		theNeedle.transform.eulerAngles = tempAngle;
		myGear = aGear;
	}
	public void setPlayer1Pos(int aNum) {
		player1Pos = aNum;
	}
	public void setPlayer2Pos(int aNum) {
		player2Pos = aNum;
	}
	public void setTotalPlayers(int aNum) {
		theTotalPlayers = aNum;
	}
	public void setLap(int aNum) {
		theLap = aNum;
	}
	public void setTotalLaps(int aNum) {
		theTotalLaps = aNum;
	}
	public void clearMessage() {
		theCurrentMessage = string.Empty;
	}
	public void setRaceComplete(bool aVal) {
		// Only a transition from not complete to complete is acted on; any later call does
		// nothing.
		if(raceComplete == false) { // so we only trigger this once.
			if(aVal == true) {
				raceComplete = aVal;
				CancelInvoke("nowReadyToShowResults");
				Invoke("nowReadyToShowResults", 6);
				if(miniMap.gameObject.active == true) {
					speedoCam.SetActiveRecursively(false);
					miniMap.SetActiveRecursively(false);
				}
			}
		} 
	}
	public void nowReadyToShowResults() {
		Debug.Log("nowReadyToShowResults!!!");
		// The results menu is initialised before the flag is set that lets drawHUD draw the
		// results board.
		resultsMenu.SendMessage("doInit");
		readyToShowResults = true;
	}
}
