/*
 * Simulates one race car, driven either by the player or by built-in AI, on top of a Unity
 * Rigidbody. Both drivers only write the shared fields motor, brake, horizontal and ebrake:
 * checkInput fills them from the input axes, and updateAI fills them from the next waypoint.
 * updatePhysics then turns them into engine, brake, grip and steering forces each physics step.
 * Waypoint progress, race position and HUD updates run on self-rescheduling Invoke timers, and lap
 * counting happens in the trigger callbacks. setGameController has to run before Start, because
 * Start ends with checkRacePosition and doSpeed, which both dereference gameControl.
 */
using UnityEngine;
using System.Collections;

public class main_car_controller : MonoBehaviour{


// Generic Car Stuff

private bool debugMe = false;
/// <summary>
/// Compared against mySpeed, the horizontal velocity magnitude; above it, calcEngine damps the body
/// with slowVelocity.
/// </summary>
public int maxSpeed = 75;
/// <summary>
/// updateAI resets this to maxSpeed on every AI step before scaling it for race position, so a
/// value set from outside lasts only until the next step.
/// </summary>
public float AImaxSpeed = 75; // maxSpeed gets set to this after restore
/// <summary>
/// Start writes this to the rigidbody and caches it in myMass. setAIControl's 0.4 mass scaling only
/// survives if it is called after Start, and myMass keeps the value cached in Start either way.
/// </summary>
private int car_mass = 10; // Mass of the body
private Material regularMaterial;
public Material respawnMaterial;
public GameObject headlampLightL;// Rigth and Left Headlamps
public GameObject headlampLightR;
public GameObject car_body; // Body Mesh GameObject

// Wheel handling
public GameObject car_wheel_FL;
public GameObject car_wheel_FR;
public GameObject car_wheel_BL;
public GameObject car_wheel_BR;
/// <summary>
/// When all three are zero, Start uses the wheel constructor that takes no suspension values.
/// </summary>
public float adjustSuspensionRange = 0; // in cm
public float adjustSuspensionForce = 0; // spring force
public float adjustSuspensionDamp = 0; // damping force
public Transform car_wheel_FL_parent; // wheel steering handling
public Transform car_wheel_FR_parent;
private float roadWidth;
private gameController gameControl;

/// <summary>
/// Filled by Start in the order FL, FR, BL, BR; updateWheels and doTireMarks rely on that order.
/// </summary>
private wheel[] _wheel;
private Transform[] wheelT = new Transform[4];

// Skidmarks
private Skidmarks skidmarks = null;
/// <summary>
/// Layer 10 is where enableCollisions puts the car's colliders. The AI look-ahead raycasts use this
/// mask, so cars that are respawning on layer 11 are not seen.
/// </summary>
private LayerMask carLayerMask = 1 << 10;
private float lastMark;
/// <summary>
/// Minimum seconds between skid-mark batches; setAIControl raises it to 0.2 for AI cars.
/// </summary>
private float treadMarkTime = 0.1f;
private int lastSkidmark;

// stupid device connector.
private bool deviceTest = true;

// Gearing
private bool automaticGearbox = true;


// Human steering/braking/gearing
private bool isAIControlled = false;
private bool queryUserInput = false;

// Cached variables 
private Transform myTransform;
private Rigidbody myBody;
private float mySpeed;
private float myMass;
private float turnSpeed = 0.1f; // Turn speed
private float handbrake = 0f;
private float handbrakeFactor = 0f;
public float horizontal = 0f;
public float gearchange = 0f;
public float maxEngineVol;
private int damageAmount = 0;
private GameObject fire;
private float colMag;
private bool onFire;

// wheel grip test
public GameObject rollCube;
public bool grounded = false;
private bool ebrake = false;

// Engine & transmission
private float deadZone = 0.1f; // Dont steer if stick is close to zero
/// <summary>
/// Replaced by gameControl.getWheelGrip() in setGameController; updatePhysics uses it as the grip
/// above speed 11.
/// </summary>
private float wheelGrip = 6.5f; // Tire grip factor
private float yFlatten = 3.5f; // decrease track bouncing
private bool inGearChange = false;
private float gearChangeTime = 0.5f;
private bool clutch = false;

// *** Engine Control *** 
private int minRPM = 700;				//Minimum RPM of the engine
private int maxRPM = 10000;				//Maximum RPM of the engine
private float engineRPM = 0;			//Actual RPM image
public int maxTorque = 140;			//Maximum torque of the engine
private int origTorque = 140;
private float brake = 0;				//Actual Breaking value
private float motor = 0f;				//Actual Accelerator
// *** Transmission ***
private float wheelRPM = 0;				//Actual RPM of the wheels
public int numberOfGears = 5;			//Number of Gears the transmission has
private int gear = 0;					//Actual gear
private float rev=0;					//rev image
private Vector3 brakeForce = Vector3.zero;//Brake force image
/// <summary>
/// The automatic gearbox shifts down below this RPM and schedules an upshift above shiftUpRPM.
/// </summary>
private int shiftDownRPM = 5000;		//When to shift down gears
private int shiftUpRPM = 8700;			//When to shift up gears
/// <summary>
/// Indexed by gear. While gear is 0 before the race, the negative first entry gives a negative RPM,
/// which the minRPM floor lifts to 700. Example in gear 1 at velocity 20: wheelRPM = 20*60*0.5 =
/// 600, and engineRPM = 600*2.66*3.5 ≈ 5586. Upshifts stop at gear numberOfGears-1.
/// </summary>
private float []gearRatios = 
{-2.66f, 2.66f, 1.78f, 1.3f, 1f, 0.8f};
private float finalDriveRatio = 3.5f;	//Final drive RPM multiplier
private float maxBrakeAccel = 10f;
// Gear Changing Stuff
public float slideSpeed = 0;
private bool manualGearChangeReset = false;
// Car Roll stuff
private Vector3 bodyRoll = Vector3.zero;
private Vector3 imp = Vector3.zero;	// grip forcel 
// Speed Limits
private float minMaxTurn = 0.0f;	// evaluate
private float actualTurn = 0.0f;	// turn
private Vector3 myRight;
private Vector3 velo;
private Vector3 flatVelo;
private Vector3 dir;
private Vector3 flatDir;
private Vector3 myUp;
private float totalbrake = 0.0f;
private Vector3 turnVec;
private float theGrip;
			
// Drift Scoring
public int driftScore = 0;
/// <summary>
/// endDrift only clears the drift state when this is 2, while cancelDrift clears it
/// unconditionally.
/// </summary>
private int driftState = 0;
private int driftCounter = 0;

// Sounds
public AudioSource screecher; // Screeching
public AudioSource blowoff; // Turbo
public AudioClip gearChangeSound; // noise
public ParticleEmitter tireSmoke; // dust
private bool playBlow = false; // are we blowing?
private float engineVolume = 0f; // make the engine sound fade out
private GUIText speedDisplay = null; // speedometer display



/// <summary>
/// Check_If_Car_Is_Flipped counts up resetTimer while the car is tilted and calls FlipCar once it
/// exceeds resetTime seconds.
/// </summary>
private float resetTimer = 0f;
private float resetTime = 3.0f;
/// <summary>
/// Local-space velocity; z is forward speed, and checkInput only treats the negative vertical axis
/// as braking when z &gt; 1.
/// </summary>
private Vector3 relativeVelocity;

// AI Stuff
private int maximumTurn = 6; // High speed turn
private float minimumTurn = 2.0f; // Low speed turn
/// <summary>
/// Compared with a squared horizontal distance, so a node counts as reached within about 38.7 units
/// (the square root of 1500).
/// </summary>
private int waypointDistance = 1500; // waypoints clear distance
/// <summary>
/// Waypoint Transforms in hierarchy order; currentNodeNum indexes this list and wraps to 0 to
/// finish a lap.
/// </summary>
private ArrayList waypoints; // these are the waypoints
private Transform theNode;
private int theNodeNum;
private Transform closest;
private Vector3 diff;
private float curDistance;
private int currentNodeNum;
private Vector3 nodePosition;
private Transform currentPositionNode;
private Vector3 myPosition;
private Vector3 relativeTarget;
private float targetAngle;
/// <summary>
/// 1 shifts the AI target roadWidth to the waypoint's right, 2 shifts it to the left, and any other
/// value leaves AIoffset at zero.
/// </summary>
private int waypointTrack;
private Vector3 normal;
public int lapsComplete = 0;
public bool lapDone = false;
private int maxBodyRoll = 0;
/// <summary>
/// Refreshed once a second by checkRacePosition; position 1 is the leader.
/// </summary>
public int myRacePos;
public bool readyToRace = false;
public bool raceFinished = false;
public int totalRaceLaps = 1;
private bool forceBreak = false;
private float inputSteer;
private float inputTorque;
private int rivalPos;
/// <summary>
/// Time.time when the AI first dropped below speed 4; updateAI measures stuck time from it.
/// </summary>
private float AIstuckTimer = 0f;
private float forceReverseTime = 1.5f;
private float forceReverseTimer = 0f;
public float wheelRadius = 0.35f;
private bool forceReverse = false;
private GameObject AIpointer;
private RaycastHit hit;
private bool couldHaveBeenAI = false;
private bool fixWheelGrip = false;
private timer timerObj;
private float thePitch;
private GameObject aCam;
/// <summary>
/// After this many stuck seconds the AI reverses, and after ten times as long (15 s) it respawns
/// through FlipCar.
/// </summary>
private float timeBeforeStuck = 1.5f;
private float yVelocity;
private float aSlide;
public GameObject theCam;
private int aNodeNum;
private Transform go;
private int oldNodeNum;
private Vector3 AIoffset;
private GameObject debugObj = null;

// GUI stuff and score
private string timeString;
private bool goingWrongWay = false;
private bool oldWrong = false;
public Collider[] myColliders;
private string theTexture;
private Renderer bodyRenderer;
private float tempVol;
private bool particlesAlwaysOn = false;
private int thisTrack;
private int afterCamPoint = 4;
private float topSpeed = 100.0f;
private bool gotPos = false;
private Vector3 startPos;
private bool didUnleash = false;

private wheel wh;
private bool doTreadMarks;
private GameObject tireSmokeGO;
private Vector3 rotateAmount;
private Vector3 rotateAmount2;
private float fakeEngineRPM=0;
private float lastCamTime;
/// <summary>
/// 999 is the sentinel for "not currently leading"; any other value is the Time.time at which the
/// AI took the lead.
/// </summary>
private float timeInTheLead = 999;

// multiplayer stuff
private string driverName = "ANON E. MOUSE";

private bool _isLocal = true; // am I a local driver or remote?


public int driftCombo = 1;


public bool isLocal {
	get { return _isLocal; }
	set { _isLocal = value; }
}


private bool possiblyStuck = false;
private Transform wayP1;
private Transform wayP2;
private int totalWaypoints;
private GameObject waypointContainer;
private Transform[] potentialWaypoints;
private int tempTime;


    /// <summary>
    /// Start follows a fixed order. The mass and cached references come first, so the wheels and
    /// physics see them. GetWaypoints runs before checkNode, which indexes waypoints. The timer
    /// component is added before doSpeed, which reads it.
    /// </summary>
    void Start () {

	debugMe = false;
	AIpointer = new GameObject("AI_pointer");
	
	PlayerPrefs.SetString("playerName", "DRIVER");
	rigidbody.mass = car_mass;
	myTransform = transform;
	myBody = rigidbody;
	myMass = myBody.mass;
	
	damageAmount = 0;
	onFire = false;
	fire = Instantiate(Resources.Load("particles/fire")) as GameObject;
	fire.SetActiveRecursively(false);
	
	gear = 0;
	inGearChange = false;
	clutch = false;
	
	skidmarks = FindObjectOfType(typeof(Skidmarks)) as Skidmarks;
	lastMark = Time.time;
	
	setEnableUserInput(true);
	myBody.centerOfMass = new Vector3(0, 0.00001f, 0); 
	
	_wheel = new wheel[4];
	
	// dont adjust spring smoothness unless its asked
	if((adjustSuspensionRange>0) || (adjustSuspensionForce>0) || (adjustSuspensionDamp>0)){
	
		_wheel[0] = new wheel(gameObject, car_wheel_FL, adjustSuspensionRange, adjustSuspensionForce, adjustSuspensionDamp);
		_wheel[1] = new wheel(gameObject, car_wheel_FR, adjustSuspensionRange, adjustSuspensionForce, adjustSuspensionDamp);
		_wheel[2] = new wheel(gameObject, car_wheel_BL, adjustSuspensionRange, adjustSuspensionForce, adjustSuspensionDamp);
		_wheel[3] = new wheel(gameObject, car_wheel_BR, adjustSuspensionRange, adjustSuspensionForce, adjustSuspensionDamp);
	
	} else {
	
		_wheel[0] = new wheel(gameObject, car_wheel_FL);
		_wheel[1] = new wheel(gameObject, car_wheel_FR);
		_wheel[2] = new wheel(gameObject, car_wheel_BL);
		_wheel[3] = new wheel(gameObject, car_wheel_BR);
		
	}
	
	bodyRenderer = car_body.renderer;
	regularMaterial = bodyRenderer.material;
	setupParticles();

	screecher.audio.Play();
	
	GetWaypoints();
	currentNodeNum = 0; // RESET any node we have
	checkNode();
	lapsComplete = 0;
	lapDone = false;
	
	readyToRace = false;
	raceFinished = false;
	
	// The timer is added at runtime and given this component as its callback target; alarmDone is
	// the empty receiver.
	timerObj = (timer)gameObject.AddComponent(typeof(timer)); // get a timer
	timerObj.SetCallback(this);

	// Read as an integer, so the volume is a whole number. It caps the screech volume and, after
	// halving, the engine volume in updateSFX.
	maxEngineVol = PlayerPrefs.GetInt("SFXVOL");	

	thisTrack = PlayerPrefs.GetInt("currentTrack");
	
	// Both calls reschedule themselves through Invoke, so these two calls start repeating loops
	// for the car's lifetime.
	doSpeed();
	checkRacePosition();
	
}


void LateUpdate () {

	// couldHaveBeenAI is set by any call to setAIControl, whichever value is passed, so the
	// after-race camera only runs for such cars once raceFinished is set.
	if(raceFinished && couldHaveBeenAI){
		
		doAfterGameCam();			
	}
		
	// When the player finishes, OnTriggerEnter sets isAIControlled, which stops input reading here
	// and hands driving to updateAI.
	if(!isAIControlled) {
		checkInput();
		checkWrongWay();
	}
		
   }


void FixedUpdate() {
	   	
	// Until startRacing sets readyToRace, the car and rollCube may only move vertically, so the
	// suspension can settle. Input and physics still run so the engine can rev, because calcEngine
	// returns zero force and only sets the RPM.
	if(!readyToRace){ // we're waiting for the go!
	
		myBody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ ;
		rollCube.rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ ;
			
		didUnleash = false;
		if(!gotPos){
			startPos = myTransform.position;
		} else {
			startPos.y = myTransform.position.y;
			myTransform.position = startPos;
		}
		
		checkInput();
		updatePhysics();
		_wheel[0].updateWheelPhysics();
		_wheel[1].updateWheelPhysics();
		_wheel[2].updateWheelPhysics();
		_wheel[3].updateWheelPhysics();
		return;
	} else {
	
		// didUnleash makes sure the constraints are cleared only on the first step after the
		// start.
		if(!didUnleash){
			didUnleash = true;
			myBody.constraints = RigidbodyConstraints.None;
			rollCube.rigidbody.constraints = RigidbodyConstraints.None;
			
		}
		
	}

	// updateAI must run before updatePhysics, because it writes the control fields that
	// updatePhysics consumes in the same step.
	if(isAIControlled) {	
	    automaticGearbox = true; // ALWAYS USE AUTO GEARS
		updateAI();
	}
	
	updatePhysics();
	_wheel[0].updateWheelPhysics();
	_wheel[1].updateWheelPhysics();
	_wheel[2].updateWheelPhysics();
	_wheel[3].updateWheelPhysics();
					
}

void Update() {

	updateSFX();
	updateWheels();
		
	Check_If_Car_Is_Flipped();
	
	if (grounded)
	{
	    doTireMarks();
	}
}
	
/// <summary>
/// Skips when there is no Skidmarks object in the scene, when the level did not enable marks, or
/// when speed is below 0.2. Otherwise it adds at most one batch per treadMarkTime, and each wheel
/// passes back its lastTreadIndex so its marks join into a continuous strip.
/// </summary>
private void doTireMarks()
{
	if (skidmarks == null) return;
	if (!doTreadMarks || mySpeed < 0.2f) return;
	
	if (lastMark < Time.time - treadMarkTime)
	{
		for (int i = 0; i < 4; i++)
		{
			wh = _wheel[i];
			wh.lastTreadIndex = skidmarks.AddSkidMark(wh.myPoint, wh.myNormal, 0.2f, wh.lastTreadIndex);
			lastMark = Time.time;
		}
	}
}
	

/// <summary>
/// Only the listed level names turn on tread marks or replace tireSmoke; on any other level,
/// doTreadMarks stays false and tireSmoke keeps its inspector value.
/// </summary>
void setupParticles(){

	// particle stuff
	string aLevel = Application.loadedLevelName;

	if(aLevel == "oldfactory" || aLevel == "sandstormyroad"){
		doTreadMarks = true;
	}

	if(aLevel == "sandstormyroad_night" || aLevel == "oldfactory_night"){
		doTreadMarks = true;
	}
			
	if((aLevel == "oldfactory") || (aLevel == "foresthill_day")) {
		tireSmokeGO = Instantiate(Resources.Load("particles/oldfactory")) as GameObject;
		tireSmokeGO.transform.position = transform.position;
		tireSmokeGO.transform.parent = transform;
		tireSmoke = tireSmokeGO.particleEmitter;
	} 
		
	if(aLevel == "sandstormyroad") {
		tireSmokeGO = Instantiate(Resources.Load("particles/sandstormy")) as GameObject;
		tireSmokeGO.transform.position = transform.position;
		tireSmokeGO.transform.parent = transform;
		tireSmoke = tireSmokeGO.particleEmitter;
	}

	if(aLevel == "forestroad_day") {
		tireSmokeGO = Instantiate(Resources.Load("particles/forestroad")) as GameObject;
		tireSmokeGO.transform.position = transform.position;
		tireSmokeGO.transform.parent = transform;
		tireSmoke = tireSmokeGO.particleEmitter;
	}
	
	if((aLevel == "sandstormyroad_night") || (aLevel == "forestroad_night") || (aLevel == "oldfactory_night")) {
		tireSmokeGO = Instantiate(Resources.Load("particles/night")) as GameObject;
		tireSmokeGO.transform.position = transform.position;
		tireSmokeGO.transform.parent = transform;
		tireSmoke = tireSmokeGO.particleEmitter;
	}

}	
	
	
public void setDriverName(string aName){
	driverName = aName;
}


/// <summary>
/// Moving the colliders to layer 11 and swapping to respawnMaterial marks a respawning car. FlipCar
/// pairs this with a delayed enableCollisions.
/// </summary>
public void disableCollisions(){

	foreach(Collider aCollider in myColliders){
		aCollider.transform.gameObject.layer = 11; // NoCollisions
	}
	car_body.renderer.material = respawnMaterial;

}


public void enableCollisions(){

	foreach(Collider aCollider in myColliders){
		aCollider.transform.gameObject.layer = 10; // backtonormal
	}
	car_body.renderer.material = regularMaterial;
	
}


/// <summary>
/// Cancelling before re-invoking keeps at most one pending call, even when this is also called from
/// outside.
/// </summary>
public void checkRacePosition(){

	myRacePos = gameControl.getRacePosition(this);
	CancelInvoke("checkRacePosition");
	Invoke("checkRacePosition", 1.0f);
	
	if(isAIControlled){
		rivalPos = gameControl.getLocalPlayerRacePosition();
	}
	
}


/// <summary>
/// Should be called before setGameController, which only reads the road width for cars that are
/// already AI.
/// </summary>
public void setAIControl(bool isAI){

	isAIControlled = isAI;
	                                                    
	if(isAI){
	    rigidbody.mass = rigidbody.mass * .4f;
	    treadMarkTime = 0.2f;
	}
	
	couldHaveBeenAI = true;
}


public void setTransmission(bool isAutomatic){
	automaticGearbox = isAutomatic;
}


public void alarmDone(){
}


/// <summary>
/// A call that finds speedDisplay null only looks up the "speedo" GUIText and does not reschedule.
/// Once it is found, each call writes the speed, floored at 0, and schedules itself again 0.2 s
/// later.
/// </summary>
private void updateSpeedo(){

	int theSpeed = (int)mySpeed;
	if(theSpeed<0){
		theSpeed = 0;
	}
	
	if(speedDisplay){
		speedDisplay.text=theSpeed.ToString();
		Invoke("updateSpeedo", 0.2f);
	} else {
		speedDisplay = (GUIText)GameObject.Find("speedo").GetComponent("GUIText");
	}
	
} 


// update the wheels
private void updateWheels()
{
 
	// The rear wheels stop spinning while the handbrake is held.
	rotateAmount = Vector3.right * (relativeVelocity.z * 1.6f *  Time.deltaTime * Mathf.Rad2Deg);
	rotateAmount2 = Vector3.right * (engineRPM * Time.deltaTime * Mathf.Rad2Deg);
	// Wheel spin per frame is forward speed * 1.6 * deltaTime, converted to degrees. For example,
	// at 10 units/s and a 0.02 s frame the wheels turn about 18.3 degrees.
	_wheel[0].wheelTransform.Rotate(rotateAmount);
	_wheel[1].wheelTransform.Rotate(rotateAmount);

	if(!ebrake){// give the rear wheels a bit of ebrake spin
		_wheel[2].wheelTransform.Rotate(rotateAmount);
		_wheel[3].wheelTransform.Rotate(rotateAmount);
	}

	// turn front wheels
	car_wheel_FL_parent.localEulerAngles = new Vector3(car_wheel_FL_parent.localEulerAngles.x, horizontal*20f, car_wheel_FL_parent.localEulerAngles.z);
	// Full steering input of ±1 turns the front wheel pivots to ±20 degrees of yaw; their pitch
	// and roll are kept.
	car_wheel_FR_parent.localEulerAngles = new Vector3(car_wheel_FR_parent.localEulerAngles.x, horizontal*20f, car_wheel_FR_parent.localEulerAngles.z);

	
	// Both wheels of at least one axle must be down; one wheel on each axle is not enough.
	if((_wheel[0].isDown() && _wheel[1].isDown()) || (_wheel[2].isDown() && _wheel[3].isDown()) ){
		grounded = true;
	} else {
		grounded = false;
	}
	
}
	
	
/* PLAYER or ARLLIFICIAL ENTITY: Player controls activated/deactivated */
private void setEnableUserInput(bool state){
	queryUserInput = state; // no PS2 here :)
}

		
		
private void updateSFX(){
	
	// a lot of tweaking comes here
	// The objective is to get the maximum immersion in sound :)
	
	
	float absSlide = Mathf.Abs(slideSpeed);
	
	// Example with a slide of 8: volume 0.6 + 0.8 = 1.4, which becomes maxEngineVol*0.5 if it
	// exceeds maxEngineVol; pitch is 0.7 + 0.16 = 0.86.
	if(absSlide>6 && grounded){
	
		 tempVol = 0.6f + (0.1f * absSlide);
			if(tempVol>maxEngineVol){
				tempVol=maxEngineVol*0.5f;
			}
			screecher.volume = tempVol;
			screecher.pitch = 0.7f + (0.02f * absSlide);

			
			if(absSlide > 5){
				
				if(tireSmoke!=null){
					tireSmoke.emit=true;			
					tireSmoke.minEmission=absSlide * 0.2f;
				}
				
				if(aCam==null){
					aCam = GameObject.Find("Main Camera");
				}
			}			

		   } else {
			 screecher.volume=0;	
			   if(tireSmoke!=null){
					tireSmoke.emit=false;
			   }
		   }
		
		if(particlesAlwaysOn){
			if(mySpeed>4){
				tireSmoke.emit=true;
			} else {
				tireSmoke.emit=false;
			}
		}
		   	// sound the engine!
	if(!readyToRace && !isAIControlled)	{
	// Before the start, a human's pitch follows the throttle directly. At motor 1 and 700 RPM it
	// is 1 + 0.056 + 1 ≈ 2.06, which is halved to 1.03 when applied.
	thePitch = motor + (0.8f * (engineRPM/maxRPM)) + 1;
	} else {
			// fakeEngineRPM copies the real RPM except while the clutch is in, so it holds the
			// value from just before the shift.
			thePitch = Mathf.Abs(engineRPM/maxRPM) * 1.8f+1;
			if(!clutch){
				fakeEngineRPM = engineRPM;
			}
	}
		
		 // do the gear changing thing
		if(clutch && readyToRace) {
			// During a shift the pitch follows fakeEngineRPM, which falls by 7000 RPM per second,
			// giving an audible rev drop until gearUp releases the clutch.
			thePitch = Mathf.Abs(fakeEngineRPM/maxRPM) * 1.8f+1;
			fakeEngineRPM = fakeEngineRPM - (7000f * Time.deltaTime);
				
		}
	
	// The volume rises 10 per second on the ground and falls 5 per second in the air, then is
	// capped at half of maxEngineVol.
	if(grounded && engineVolume < maxEngineVol) {
	    engineVolume = engineVolume + 10.0f * Time.deltaTime;
	} else if (!grounded && engineVolume > maxEngineVol-0.2f) {
	    engineVolume = engineVolume - 5.0f * Time.deltaTime;
	}
		
	if(engineVolume>maxEngineVol*0.5f){
		engineVolume=maxEngineVol*0.5f;
	}
	
	audio.pitch=thePitch*0.5f;
	audio.volume=engineVolume;
	
}


private void checkInput(){

		horizontal = Input.GetAxis("Horizontal");
		motor = Input.GetAxis("Vertical");
		ebrake = Input.GetButton("Handbrake");
		gearchange = Input.GetAxis("Gear");

		if(readyToRace){
			if(Input.GetButton("CameraSwitch")){
					changeCam();
			}
			
			if(Input.GetButton("Respawn")){
				Debug.Log("RESPAWN ME!!!");
				FlipCar();
			}
		}
	
	// The negative vertical axis only brakes when the car is moving forward faster than 1;
	// otherwise it stays in motor as reverse throttle.
	if(relativeVelocity.z > 1){
			brake = Mathf.Clamp01(-Input.GetAxis("Vertical"));
	} else {
		brake = 0;
	}
	
	// Handbrake held together with reverse input becomes a full brake with no throttle.
	if(ebrake && motor<0){
		motor=0;
		brake=1;
	}


}	


private void updatePhysics(){
	
	if(clutch){
		motor =0;
	}
	
	myRight  = myTransform.right;
	velo = myBody.velocity;
	flatVelo = new Vector3(velo.x, 0, velo.z);
	dir = transform.TransformDirection( Vector3.forward );
	flatDir = Vector3.Normalize(new Vector3(dir.x, 0, dir.z));

		
	slideSpeed = Vector3.Dot(myRight, velo);		// This is our sideways speed
	mySpeed = flatVelo.magnitude; 					// This is our overall speed
	myUp = myTransform.up;
	// Example: at speed 10, wheelRPM = 10*60*0.5 = 300.
	wheelRPM = velo.magnitude * 60 * 0.5f;
	
	// +1 when moving forward or standing still (Mathf.Sign returns 1 for 0), and -1 when rolling
	// backward.
	rev = Mathf.Sign(Vector3.Dot(flatVelo, flatDir));
	
	if(mySpeed<5){
		rollCube.rigidbody.velocity = velo;
	}
	
	relativeVelocity = myTransform.InverseTransformDirection(myBody.velocity);
	
	// Below speed 10, a force of 15 * mass per unit of sideways speed straightens a spinning car.
	if(mySpeed<10){ // send the car back to be straight if spinning
	    myBody.AddForce(myTransform.right * (-slideSpeed * myMass * 15.0f));
	}
		
	
	handbrakeFactor = 1 + handbrake*3;
		
	

	
	/* TRANSMISSION SIMULATION START*/
	if(gear == 0){
			// Leaves neutral for gear 1 once the brake exceeds 0.1 while the car rolls forward or
			// is nearly stopped.
			if(rev > 0 || mySpeed<0.5f) {
				if(brake > 0.1f) {
					gear = 1; // Clutch gear in 3...2...1...
				}
			}
	} // somehow it's inconvenient to start if the car is initalizing...
	/* TRANSMISSION SIMULATION END */
	
	
	Vector3 engineForce = flatDir * calcEngine(); // TorqueVector
	
	// Airborne revs climb 10% per step, for example 6000 to 6600.
	if(!grounded && engineRPM>0){
		engineRPM = engineRPM + (engineRPM * 0.1f);
	}
	
	/* DRIFT BUTTON */
	if(ebrake && mySpeed>10f){
		motor =0;
		handbrake=1;
  	}
		
	/* CAR MOVEMENT START */
	if(ebrake){
		slowVelocity(10f);
	    
	} else {
	    handbrake = 0;
	    
	}  
	
	totalbrake = brake + handbrake;
	
	if(totalbrake>1){
		totalbrake = 1;
	}
	
    // Opposes horizontal motion. Example: totalbrake 1 and mass 10 give 100, which becomes 0.5
    // after the 0.005 scaling in the AddForce call.
    brakeForce = -flatVelo.normalized * totalbrake * rigidbody.mass * maxBrakeAccel;
	
	/* CAR MOVEMENT AI START */
	if(grounded)
	    {
			// Reverse input above speed 10 drops the engine push, so only braking remains.
			if(motor<0 && mySpeed>10){
				engineForce = Vector3.zero;
			}

	    	myBody.AddForce( (engineForce + brakeForce) * 0.005f );


			actualTurn = horizontal;
			
			// rev is ±1, so this catches reversing: the steering is inverted and cut to 20%.
			if(rev<0.1f){
				actualTurn = -actualTurn * 0.2f;
			}

			// Speed Limited Turning
	   
	     	minMaxTurn = EvaluateSpeedToTurn(mySpeed);


				
			// Steering
		    turnSpeed = Mathf.Clamp(actualTurn * 30, -minMaxTurn, minMaxTurn);
			
		    // The turn rate is actualTurn*30, clamped to ±EvaluateSpeedToTurn. At standstill the
		    // clamp is 6, and from speed 50 upward it is 2. The torque is also scaled by
		    // mySpeed*0.07, so a stationary car gets no yaw torque.
		    turnVec = myUp * turnSpeed * myMass;
		    
		    // Above 1000 damage, 30% of the turning torque is cancelled.
		    if(damageAmount>1000){
		    	myBody.AddTorque( -(turnVec * 0.3f) *  (mySpeed * 0.07f) ); 
		    }
		    

		    myBody.AddTorque( turnVec * (mySpeed * 0.07f) );
		    

			if(mySpeed<11 && mySpeed>-11){
				theGrip = 2;
			} else {
				theGrip = wheelGrip;
				
			}
			
			if(ebrake && mySpeed>5){
				theGrip = theGrip*0.01f;
			}
				
			aSlide = Mathf.Abs(slideSpeed); // reduce grip when sliding
			// Grip falls in steps with slide speed. Example: wheelGrip 6.5 at a slide of 10 gives
			// 6.5*0.3 = 1.95.
			if(aSlide>15){
				theGrip = theGrip*0.2f;
			} else if(aSlide>9) {
				theGrip = theGrip*0.3f;
			} else if(aSlide>7) {
				theGrip = theGrip*0.4f;
			} else if(aSlide>4) {
				theGrip = theGrip*0.8f;
			}
			
			// A grip of 6 overrides every reduction above; updateAI sets this flag while catching
			// up.
			if(fixWheelGrip){ // JUMP CORRECTION - DIRTY HACK
				theGrip = 6.0f;
			}
			
			
	 		slideSpeed = Vector3.Dot(myRight, flatVelo);		// This is our sideways speed, test for 2nd time

		   	// The sideways velocity is recomputed from flat velocity. The opposing force is mass *
		   	// grip per unit of slide.
		   	imp = myRight * (-slideSpeed * myMass * theGrip);
		   	myBody.AddForce(imp); // <= NEW COMING GRIP FORCE
	       
	       
	       	// AI cars get three times the yaw-spin damping of the player.
	       	if(isAIControlled) {
	       		myBody.AddTorque(new Vector3(0, -myBody.angularVelocity.y * myMass * 3f, 0));// stop spinning
	       	} else {
		       	myBody.AddTorque(new Vector3(0, -myBody.angularVelocity.y * myMass, 0));// stop spinning
	       	}
		
	    

		   // mySpeed is unsigned, so reverse input adds damping at speeds above 2 in either
		   // direction.
		   if(motor<0 && mySpeed>2 && grounded){
		   		slowVelocity(5f);
		   }
		
	}

}
// new updatePhysics END

private void cancelDrift(){
	// Clears the drift state without the driftState check that endDrift applies.
	driftState = 0;
	driftScore = 0;
	driftCombo = 1;
}

private void endDrift(){
	
	if(driftState==2){
		driftState = 0;
		CancelInvoke("endDrift");
		driftScore = 0;
		driftCombo = 1;
	}
}


/// <summary>
/// Runs gearChangeTime after the clutch went in. The gear changes immediately, but inGearChange
/// stays set for another gearChangeTime, so automatic upshifts are at least 1 s apart with the
/// default 0.5.
/// </summary>
private void gearUp(){
	Invoke("finishGearChange", gearChangeTime);
	clutch = false;
	gear++;
}

private void finishGearChange(){
	inGearChange = false;
}

private void automaticTransmission(){

	if(!readyToRace){
		return;
	}

    if(gear > 0) {
			
		    	// An upshift is only scheduled, with the clutch in and gearUp after 0.5 s; the
		    	// inGearChange guard stops repeats in the steps between.
		    	if(engineRPM > shiftUpRPM && gear < numberOfGears-1 && !inGearChange) {
			   		if(!isAIControlled) {
				    	blowoff.PlayOneShot(gearChangeSound);
				   	}
		
			   		inGearChange = true;
			   		clutch = true;
					Invoke("gearUp", gearChangeTime);
				}

				// Downshifts happen at once but never during an upshift, because the clutch is in
				// until gearUp runs.
				if(engineRPM < shiftDownRPM && gear > 1 && !clutch) {
					if(!isAIControlled) {
					    blowoff.PlayOneShot(gearChangeSound);
				    }
					gear--;
				}
				
    } 
    

}//end of Transmission method *******************


private void manualTransmission() {
	
	if(!readyToRace){
		return;
	}
	
	// manualGearChangeReset stays set until the Gear axis returns exactly to 0, so holding the
	// axis gives a single shift.
	if(gearchange == 0) {
		manualGearChangeReset = false;
	}

	if(manualGearChangeReset) { return; }

  	if(gearchange > 0) {
	    if(gear < numberOfGears-1){ // Shifting Up
			
	     	manualGearChangeReset = true;
	    
	     	if(!inGearChange) {
		    
		   		if(!isAIControlled) {
					blowoff.PlayOneShot(gearChangeSound);
			    }
		    
		   		inGearChange = true;
		   		clutch = true;
				Invoke("gearUp", gearChangeTime);

	     	}
	    
	    }
    } else if(gearchange < 0){
    
    	if(gear > 1){
    	
    	    if(!clutch) {
		    	if(!isAIControlled) {
					blowoff.PlayOneShot(gearChangeSound);
			    }
				gear--;
			}
	    
			manualGearChangeReset = true;
	    }
	}

}// end method manualTransmission *************************


/// <summary>
/// Returns the drive force along the car's flat forward direction and updates engineRPM as a side
/// effect. It also caps speed and may change gear through the transmission methods.
/// </summary>
private float calcEngine(){

	// speed limit if any (if not, pass)
		
	if(!isAIControlled) {
		if(mySpeed>maxSpeed){
			slowVelocity();
		}
	} else {
		if(mySpeed>AImaxSpeed){
			slowVelocity();
		}	
	}
	
	if(gear==-1 && mySpeed>18){
		motor=0;
	}

	if(!readyToRace){
		
		engineRPM = wheelRPM * gearRatios[gear]*finalDriveRatio; 
		if(engineRPM<minRPM) {
		   		engineRPM=minRPM;
		}
		
		return 0;
	
	}

    if(gear == 0) {
  	    // Neutral revs freely. At motor 1 and a 0.02 s step RPM rises by 350; with no throttle it
  	    // falls by 150.
  	    engineRPM = engineRPM + ( motor - 0.3f ) * 25000 * Time.deltaTime;//(has to be higher as 2*maxTorque)
		engineRPM = Mathf.Clamp(engineRPM,minRPM,maxRPM);
		return 0;
	}
	
	
	
    if(automaticGearbox) {
    	automaticTransmission();
    } else {
    
  	   // Rev limit for the manual gearbox above 9700 RPM: motor becomes -100, which updatePhysics
  	   // treats as reverse input, so above speed 10 the engine force is dropped and damping is
  	   // added.
  	   if(engineRPM > shiftUpRPM+1000 && gear < numberOfGears-1){
  	  		motor=-100;
  	  		engineRPM=shiftUpRPM+1000;
  	  	}
  	  	
    	manualTransmission();
    }

	// In gear, RPM is always derived from wheel speed; the revving above only affects sound and
	// the limiter check.
	engineRPM = wheelRPM * gearRatios[gear]*finalDriveRatio; 

	if(engineRPM < minRPM) {
		engineRPM=minRPM;
	}

	if(engineRPM < maxRPM) {
	
		// x maps 0..maxRPM onto -1..1 and the torque factor 0.5*(2-x²) peaks at 1 at half of
		// maxRPM. Example at 7500 RPM in gear 1 with full throttle: x = 0.5, factor 0.875, ratio
		// term 2.66*3.5/0.35 = 26.6, giving 140*0.875*26.6 ≈ 3258.
		float x=2*(engineRPM/maxRPM)-(1);
    	float torque = 0.5f*(-x*x+2);
		float PSVehicleTORQUE = gearRatios[gear]*finalDriveRatio / wheelRadius;
		return motor * maxTorque * torque * PSVehicleTORQUE;

 	} else {
		// At or above maxRPM the engine gives no force.
		return 0;
 	}

}
// engine method END

void Check_If_Car_Is_Flipped () {
		// Counts as tipped when roll or pitch is more than 80 degrees either way (80 to 280 in
		// Euler terms); 3 continuous seconds trigger FlipCar.
		if (transform.localEulerAngles.z > 80 && transform.localEulerAngles.z < 280 || transform.localEulerAngles.x > 80 && transform.localEulerAngles.x < 280) {
		      resetTimer = resetTimer + Time.deltaTime;
 		}
	 	else {
	      resetTimer = 0;
   		}
	 	if(resetTimer > resetTime) {
	      	FlipCar();
	   	}
}


private void changeCam(){
	if(null==theCam){
		theCam = GameObject.Find("Main Camera");
	}
	// Called on every frame the button is held; DontRequireReceiver avoids an error if the camera
	// has no nextCamera handler.
	theCam.SendMessage("nextCamera",null,SendMessageOptions.DontRequireReceiver);
}


private void doAfterGameCam(){

	if(null==theCam){
		theCam = GameObject.Find("Main Camera");
	}
	
	float aDist = Vector3.Distance(theCam.transform.position, myTransform.position);
	
	// The field of view narrows from 25 with the camera on the car to 9 at 1000 units away.
	float clamp = Mathf.Clamp01(aDist*0.001f);
	
	theCam.camera.fieldOfView = Mathf.Lerp(25.0f, 9.0f, clamp);
	theCam.transform.Translate(0, 0.5f * Time.deltaTime, 0);

	// Repositions at most every 2 s, and only once the car has passed aNodeNum + 4 nodes or is 350
	// or more units away.
	if(lastCamTime+2>Time.time || (currentNodeNum<aNodeNum + afterCamPoint && aDist < 350.0f) ){
		return;
	}
	
	lastCamTime = Time.time;
	
	// Random.Range with integers excludes the upper bound, so the camera jumps 2 or 3 nodes ahead;
	// past the end it picks node 0 to 3.
	aNodeNum = currentNodeNum + Random.Range(2,afterCamPoint);
		
	if(aNodeNum>=waypoints.Count){
	  aNodeNum=Random.Range(0,afterCamPoint);
	}
		
	go = (Transform)waypoints[aNodeNum];
		
	theCam.transform.position= go.position + new Vector3(0,3.0f,0);
	
}


private void FlipCar () {
	// LookRotation with the default world up removes roll and pitch tilt.
	transform.rotation = Quaternion.LookRotation(transform.forward);
	
	// UP A BIT FROM PREVIOUS NODE, TO MAKE SURE WE DONT BREACH LEVEL
	if(currentNodeNum>0){
		// Respawns 1 unit above the node before the current target, or the last node when the
		// target is node 0, then faces the target.
		go =(Transform) waypoints[currentNodeNum-1];
	} else {
		go =(Transform) waypoints[waypoints.Count-1];
	}
	
	nodePosition = go.position;
	
	transform.position = nodePosition + (Vector3.up * 1.0f);
	
	go = (Transform)waypoints[currentNodeNum];
	nodePosition = go.position;

	transform.LookAt(nodePosition);
	rigidbody.velocity = Vector3.zero;
	rigidbody.angularVelocity = Vector3.zero;
	resetTimer = 0;
	forceReverse = false;
	gear = 1;
	motor = 0;
	
	disableCollisions();
	
	// Cancelling first means repeated respawns restart the full 5 s without collisions.
	CancelInvoke("enableCollisions");
	Invoke("enableCollisions", 5);
	
}

/* Evaluates the minimum and maximum turn speed by the speed of the car */
private float EvaluateSpeedToTurn (float speed){

	// Example with topSpeed 100: speed 25 gives offset 0.5 and a limit of 2 + 0.5*4 = 4, while
	// speed 0 gives 6.
	if(speed > topSpeed * 0.5f){ // Maximum Speed
		return minimumTurn;
	} 
	// (calc) Minimum Speed and speed between min and max
	float speedOffset = 1 - (speed / (topSpeed * 0.5f));
	
	return minimumTurn + speedOffset *(maximumTurn-minimumTurn);
}


private void updateAI() {

		
		if(mySpeed<10){
			forceBreak = false;
		}
		
		brake = 0; // reset any brake that might be active
		
		// The stuck clock starts when speed drops below 4 and is cleared once speed exceeds 2
		// again.
		if(mySpeed>-4 && mySpeed<4 && !possiblyStuck){
		
			AIstuckTimer = Time.time;
			possiblyStuck = true;
		
		}
		
		
		if(mySpeed>2 && possiblyStuck){
		
			possiblyStuck=false;
		
		}
		
		if(possiblyStuck && AIstuckTimer < Time.time-timeBeforeStuck){
			
			forceReverse = true;
			forceReverseTimer = Time.time;
		}
	
		if(possiblyStuck && AIstuckTimer < Time.time-timeBeforeStuck*10){
			
			possiblyStuck = false;
			forceReverse = false;
			FlipCar();
		}
		
		if(forceReverse && forceReverseTimer < Time.time-forceReverseTime){
			
			forceReverse = false;
		}
		
		
		
		Transform nWay = (Transform)waypoints[currentNodeNum];
		
		// STEER OUTSIDE/INSIDE FROM THE TRACK
		if(oldNodeNum!=currentNodeNum){
			
			if(waypointTrack==1){
				AIoffset = nWay.right * roadWidth;
			} else if (waypointTrack==2){
				AIoffset = nWay.right * -roadWidth;
			}
			
		}
		
		// The target is the waypoint plus the lateral offset, so AI cars on tracks 1 and 2 follow
		// lines roadWidth to either side.
		nodePosition = nWay.position + AIoffset;
		
		
		motor=1;		
		  		
		relativeTarget = transform.InverseTransformPoint(nodePosition);
        // The angle to the target in degrees: 0 is straight ahead and positive is to the right.
        targetAngle = Mathf.Atan2 (relativeTarget.x, relativeTarget.z);
        targetAngle *= Mathf.Rad2Deg;

        targetAngle = Mathf.Clamp(targetAngle, -100-targetAngle, 100);  
        
        float rayOff = 1.3f;
       
        // Above speed 5, two 25-unit rays from 1.3 units either side of center look for other cars
        // on layer 10. A hit lifts off the throttle into reverse and damps speed.
        if(mySpeed>5.0f) {
        if(Physics.Raycast(myTransform.position+(myTransform.up*1.0f) + (myTransform.right*rayOff), myTransform.forward, out hit, 25, carLayerMask)){
        	if(hit.transform != myTransform){
        		motor = -0.4f;
				slowVelocity(20);
    		}
        }
       if(Physics.Raycast(myTransform.position+(myTransform.up*1.0f) + (myTransform.right*-rayOff), myTransform.forward, out hit, 25, carLayerMask)){
        	if(hit.transform != myTransform){
        		motor = -0.4f;
				slowVelocity(20);
    		}
        }
		
        	// A target more than 100 degrees off starts a timed reverse.
        	if(Mathf.Abs(targetAngle) > 100){
        		possiblyStuck = true;
        		forceReverse = true;
				forceReverseTimer = Time.time;

        	}
        	// Sharper angles brake harder. Above 55 degrees the damping is 20, above 35 it is 4,
        	// and above 15 it is 3, always with the throttle off and a full brake.
        	if(Mathf.Abs(targetAngle) > 55){
			motor = 0;
			brake = 1;
			slowVelocity(20);
			
			 } else if(Mathf.Abs(targetAngle) > 35){
			
			 	motor = 0;
			 	slowVelocity(4);
			 	brake = 1;
			 					 
		} else if(Mathf.Abs(targetAngle) > 15) { // going to turn
			
			 	slowVelocity(3);
			 	motor = 0;
			 	brake = 1;
			 	
			 
			} else if(Mathf.Abs(targetAngle) > 5){ // going to turn, slow

		  	}
		}
        
        if(forceBreak){
			brake = 0.4f;
        }
        
        
        
        // Example: 10 degrees gives 0.8 and 12.5 degrees gives full lock. updatePhysics clamps
        // larger values through minMaxTurn.
        horizontal=targetAngle*0.08f;
        
       	if(forceReverse){
       		motor = -0.5f;
       		horizontal = -horizontal;
       	}
       	
		
        // The clamp runs before the race-position block, so motor values set there (up to 3.5)
        // reach updatePhysics unclamped.
        if(motor>1){
        	motor = 1;
        }
        if(motor<-1){
        	motor = -1;
        }
        
        
        // COMPENSATE THE RACE POSITION WITH TOP SPEED
        
        AImaxSpeed = maxSpeed;
        maxTorque = origTorque;
        
        fixWheelGrip = false;
        
        if(myRacePos>1) {
        	timeInTheLead = 999;
        } else {  		
        	// A car that leads for more than 10 s has its top speed halved and its torque cut to
        	// 30% until it drops back.
        	if(myRacePos==1 && timeInTheLead==999){ // start the clock
        		timeInTheLead = Time.time;
        	}
        }
        
        if(timeInTheLead!=999) {
        		if(Time.time-timeInTheLead>10 ) { // second place rulz!
        			AImaxSpeed = maxSpeed * 0.5f;
					maxTorque = (int)(origTorque * 0.3f);
					slowVelocity(5);
        		}
        }
        
    	
        // A lower rivalPos means the player is ahead. AI cars in 2nd place or lower then get
        // double speed, extra throttle and fixed grip.
        if(rivalPos<myRacePos){ // THE PLAYER IS LEADING
        
        	if(myRacePos>=4) {
        		AImaxSpeed = maxSpeed * 2.0f; // OVER SPEED
				motor = 3.5f;
  	      		fixWheelGrip = true;
        		
        	}
        	
        	if(myRacePos==3){
        		AImaxSpeed = maxSpeed * 2.0f;
				motor = 3.0f;
		        fixWheelGrip = true;
        		
        	}
        	
        	if(myRacePos==2){
        		AImaxSpeed = maxSpeed * 2.0f;
				motor = 2.5f;
		        fixWheelGrip = true;
        		
        	}
        	
        
        }
        
        // THE PLAYER IS FAR FROM WINNING, SLOWING A BIT
        if(rivalPos>4) {
        		AImaxSpeed = maxSpeed * 0.8f;
				maxTorque = (int)(origTorque * 0.4f);
				slowVelocity(1);
        		
        	}
        	
        	if(rivalPos>6) {
        		AImaxSpeed = maxSpeed * 0.8f;
				maxTorque = (int)(origTorque * 0.4f);
				slowVelocity(4);
        		
        	}
        
} // END OF AI UPDATE

// ***************** HELPERS *************************


private void slowVelocity(){ // AI SLOWING FUNCTION
	// The force is proportional to velocity, for example 200 at speed 20, so it acts as drag.
	myBody.AddForce(-myBody.velocity*10);
}

private void slowVelocity(float anAmount){ // AI SLOWING FUNCTION
	myBody.AddForce(-myBody.velocity*anAmount);
}


public void setTrack(int whichTrack){ // the track we are gonna follow
	waypointTrack = whichTrack;

}


// ** WAYPOINTS AND NODES ******
private void GetWaypoints () {

	// The player's car gets a marker cube, which checkNode moves only when debugMe is true.
	if(!isAIControlled){
		debugObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
	}
	
	// FIND ALL WAYPOINTS
	waypointContainer = GameObject.Find("waypoints");
    // GetComponentsInChildren includes the container itself and returns the children in hierarchy
    // order, which becomes the lap order.
    potentialWaypoints = waypointContainer.GetComponentsInChildren<Transform>();
    waypoints = new ArrayList();
    RaycastHit aHit = new RaycastHit();
    
        foreach(Transform pWay in potentialWaypoints){ // RESIZE TO FIT ROAD (DIRTY HOVER BUG FIX)
			
			// Each point, the container included, is dropped onto layer 8 ground found by a ray
			// starting 340 above and running 850 down, then lifted 1 unit.
			if(Physics.Raycast(pWay.position + (Vector3.up*340), -Vector3.up, out aHit, 850, 1<<8)){
				
				pWay.position = aHit.point + Vector3.up;
			}
			
	       if(pWay != waypointContainer.transform)	{
	        	waypoints.Add(pWay);
	        }
        }
        
        
        totalWaypoints = waypoints.Count;
        
        
     	// Each waypoint is turned to face the next one, and the last faces the first, so each
     	// waypoint's right axis is perpendicular to the path for the AI offset.
     	for(int i = 0; i<totalWaypoints; i++) { // LOOKAT TO NEXT
     		
     		wayP1 = (Transform)waypoints[i];
     		if(i<totalWaypoints-1){
     			wayP2 = (Transform)waypoints[i+1];
 	    		wayP1.LookAt(wayP2.position);	    	
     		} else {
     			wayP2 = (Transform)waypoints[0];
     			wayP1.LookAt(wayP2.position);
     		}
   		}
        
} // END OF GET WAYPOINTS


private Transform findNearestNode(){ // LESS USED
    float distance = Mathf.Infinity;
    
    myPosition = myTransform.position;
    for(int i = 0; i < waypoints.Count; i++){
        Transform potentialTarget = (Transform)waypoints[i];
        diff = potentialTarget.position - myPosition;
        curDistance = diff.sqrMagnitude;
        
        // Compares squared distances and skips the current theNode and any node more than 300
        // units higher or lower. If none qualifies, the previous closest is kept.
        if(curDistance < distance && potentialTarget!=theNode){
        	if(Mathf.Abs(potentialTarget.position.y-myPosition.y)<300){ // dont allow >n meter vertical node jump
            	closest = potentialTarget;
				theNodeNum = i;
				distance = curDistance;
        	}
        }
    }
    if(closest){theNode = closest.transform;}
    return theNode;
}



public int getNode(){ // return POINTS FROM CALCULATED NODE AMOUNT
	return currentNodeNum;
}

public float getNodeDist(){ // LESS USED
	return curDistance;
}
	
public int getCurrentLap(){
	return lapsComplete;
}


private void checkNode(){ // CALCULATED THE NODES AMOUNT
	
	myPosition = myTransform.position;
	
	Transform go = (Transform)waypoints[currentNodeNum];
	nodePosition = go.position;
	
	nodePosition.y = 0;
	myPosition.y = 0;
	
	diff = nodePosition - myPosition;
	curDistance = diff.sqrMagnitude;
  	
	// Example: a node 30 units away horizontally gives 900 < 1500 and is passed, while one 40 away
	// gives 1600 and is not.
	if(curDistance < waypointDistance){
		currentNodeNum++;
		// Wrapping the list only marks lapDone; lapsComplete goes up when the start line trigger
		// is entered.
		if(currentNodeNum>=waypoints.Count){ // reset and add a lap
			lapDone = true;
			currentNodeNum = 0;
		}
		
		if(debugMe){ // MOVE THE WAYPOINT MARKER TO NOTE THAT WE'VE BEEN THERE
			go = (Transform)waypoints[currentNodeNum];
			if(debugObj!=null){
				debugObj.collider.isTrigger = true;
				debugObj.transform.position = go.position;
			}
		}
		
	}

	
	CancelInvoke("checkNode");
	Invoke("checkNode", 0.2f);

}

private void checkWrongWay(){
	Transform go = (Transform)waypoints[currentNodeNum];
	nodePosition = go.position;
	
	relativeTarget = transform.InverseTransformPoint(nodePosition);
    targetAngle = Mathf.Atan2 (relativeTarget.x, relativeTarget.z);
    targetAngle *= Mathf.Rad2Deg;

    targetAngle = Mathf.Clamp(targetAngle, -100-targetAngle, 100);  
	
	// Beyond 60 degrees either side of the current target counts as wrong way; doSpeed reports
	// changes to gameControl.
	if(targetAngle<-60 || targetAngle>60){
	
		goingWrongWay = true;
	
	} else {
		goingWrongWay = false;
	}	
	
	
	

}

public void setTorque(int aVal){
	maxTorque = aVal;
	// origTorque is what updateAI restores maxTorque to on every step, so both must change
	// together.
	origTorque = maxTorque;
}

private void releaseForceBreak(){

	forceBreak = false;
	brake = 0;
}

public void OnTriggerStay(Collider other) {
	
	// Layer 9 and resetCube respawn the car for as long as it stays inside, as well as on enter
	// and exit.
	if((other.name == "resetCube") || (other.gameObject.layer == 9)){
		
		FlipCar();
		

	}
	
	// Any other trigger the car is inside clears forceBreak; inside a slowzone, an AI car above 15
	// gets the 0.4 brake in updateAI.
	if(other.name=="slowzone" && isAIControlled && mySpeed >15){
		
		motor = 0;				
		forceBreak = true;
		
	} else {
	
		forceBreak = false;
		
	}

	
}


void OnCollisionEnter(Collision collision)
{
// CAR DAMAGE
	
	colMag = collision.relativeVelocity.magnitude;
	// Only impacts faster than 30 add damage, for example 25 hits at 40 reach 1000. The fire turns
	// on once, when damage passes 1000.
	if(colMag > 30){
	    damageAmount = damageAmount + (int)colMag;
	
	
		if(damageAmount > 1000 && !onFire){
		    // turn on the fire articles
		    fire.SetActiveRecursively(true);
		    fire.transform.localPosition = new Vector3(-0.01040482f, 1.072301f, 1.775473f);
		    fire.transform.parent = myTransform;
		    onFire = true;
		}
	}
	
}

public void OnTriggerExit(Collider other) {
	
	if((other.name == "resetCube") || (other.gameObject.layer == 9)) {
		FlipCar();
	}
	
	if(other.name=="slowzone" && isAIControlled) {
		forceBreak = false;
	}
}



public void OnTriggerEnter(Collider other) {
	
		if((other.name == "resetCube") || (other.gameObject.layer == 9)) {
			FlipCar();
		}
		
		// A lap counts only if checkNode has wrapped the waypoint list since the last crossing.
		if(other.name=="startLineTrigger" && lapDone) {
			
			lapsComplete++;
			lapDone=false;
			
			if(!isAIControlled){
				
				tempTime = timerObj.GetTime();
				Debug.Log("tempTime="+tempTime);
				
				statReporter.stat_lapTime(tempTime, thisTrack);

				// The HUD shows the lap now being driven, capped at totalRaceLaps.
				if(lapsComplete+1 < totalRaceLaps ) {
					gameControl.updateLaps(lapsComplete+1);
				} else {
					gameControl.updateLaps(totalRaceLaps);
				}
			}
			
			timerObj.ResetTimer();
			
			
			// A finishing player is switched to AI driving. lapDone stays true, and the camera
			// gets an AudioListener as the car's own sounds drift away.
			if(lapsComplete == totalRaceLaps && !isAIControlled) {
			
				lapDone=true;
				isAIControlled=true;
				raceFinished=true;
				timerObj.StopTimer();
				ebrake = false;
				
				gameControl.raceComplete(driverName, false);
				
			if(null==theCam){
				theCam = GameObject.Find("Main Camera");
			}
				
				theCam.AddComponent("AudioListener");
			
			} else if (lapsComplete == totalRaceLaps){
			
				gameControl.raceComplete(driverName, true);
				
			}
			
		}
}


public void setTotalRaceLaps(int aNum){
	totalRaceLaps = aNum;
}

public void startRacing(){

	// FixedUpdate clears the movement constraints on the next step because readyToRace is now
	// true.
	gear = 1;	
	 
	myBody.drag = .05f;
	timerObj.StartTimer();
	readyToRace = true;

}


public void setGameController(gameController aControl){

	gameControl = aControl;
	wheelGrip = gameControl.getWheelGrip();

	// The road width is only read for cars already marked AI, so setAIControl must come first or
	// AIoffset stays zero.
	if(isAIControlled){
		roadWidth = gameControl.getRoadWidth();
	}
	
	if(!gameControl.isNightLevel()){
		Debug.Log("ITS NOT A NIGHT LEVEL! DISABLE HEADLAMPS!");
		disableHeadlamps();
	}
	
}

public void disableHeadlamps(){
	// Only the left lamp is null-checked; both are switched off.
	if(headlampLightL!=null){
		headlampLightL.active = false;
		headlampLightR.active = false;
	}
}


public bool isAI(){
	return isAIControlled;
}

public bool isLapDone(){
	return lapDone;
}


public void doSpeed(){

	// Only the player's car runs this 0.1 s loop. The wrong-way flag is sent only when it changes,
	// while speed, gear and time are sent every cycle.
	if(isAIControlled){ // stop recursion
		return;
	}

	if(oldWrong != goingWrongWay) {
			
		if(goingWrongWay) {
			gameControl.setWrongWay(true);
		} else {
			gameControl.setWrongWay(false);
		}
	}
	
	oldWrong = goingWrongWay;	
	
	
	gameControl.setSpeed(mySpeed, gear);

	
	
	timeString = timerObj.GetFormattedTime(3);
	
	gameControl.updateTimeString(timeString);
		
	CancelInvoke("doSpeed");
	
	Invoke("doSpeed", 0.1f);
	

}




}
