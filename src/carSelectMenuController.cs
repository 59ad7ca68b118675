/*
 * Runs the car selection screen: a menu of seven cars plus a back item, followed by a gearbox
 * menu. Highlight callbacks spawn a static preview car at basePlace and check whether that car is
 * unlocked. Hitting a car switches to the gearbox menu, and hitting a gearbox item stores the
 * choice and asks megaMenu to move on. doInit must run first, because it builds the menu and finds
 * megaMenu.
 */
using UnityEngine;

public class carSelectMenuController : MonoBehaviour
{
	public mudMenu menuBase;
	private int currentMenu;

	private GameObject theCar;
	public GameObject basePlace;
	private int totalCars = 7;
	private int carNum = 1;
	public Texture2D lockedGraphic;
	private megaMenu menuControl;
	private int theSelection;
	public GameObject[] theCars;
	private bool currentLocked;
	public GUISkin gSkin;
	private int totalMenuItems;
	private bool doneCarSelect;

	public void doInit ()
	{
		// Car 0's unlock flag is forced on, so at least the first car can always be selected.
		PlayerPrefs.SetInt("carLock0", 1);
		setMenu(0);
		doneCarSelect = false;
		menuControl = (megaMenu)Object.FindObjectOfType(typeof(megaMenu));
		// carNum ends up as 1 and is written to selectedCarNum, so the preview and the race both
		// use car_1 until another item is highlighted.
		carNum = 0;
		if(carNum<1) {
			PlayerPrefs.SetInt("selectedCarNum", 1);
			carNum = 1;
		}
		spawnCar();
	}

	private void OnGUI ()
	{
		if(!gameObject.active)
		{
			return;
		}
		// Scales GUI coordinates from an 800x600 design space to the screen, so the lock image
		// rect keeps its proportions at any resolution.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(Screen.width / 800.0f, Screen.height / 600.0f, 1));
		if(gSkin)
		{
			GUI.skin = gSkin;
		}
		// The lock image stays hidden while the back item is selected, since its index equals
		// totalMenuItems.
		if(currentLocked && theSelection != totalMenuItems)
		{
			GUI.DrawTexture(new Rect(350, 165, 128, 256), lockedGraphic);
		}
	}

	public void setMenu (int aMenu)
	{
		currentMenu = aMenu;
		switch(aMenu)
		{
			case 0:
				//---INIT LINK
				menuBase.Init();
				menuBase.setCallback(gameObject);
				//---CONFIG
				menuBase.setMenuOffset(0);
				
				//---ADD MENU ITEMS TEXT LEFT
				menuBase.addItem("4x4 WANDER", 60);
				menuBase.addItem("4x4 WANDER PAWS", 450);
				menuBase.addItem("4x4 FIRE", 770);
				menuBase.addItem("TEAM PARROT", 1060);
				menuBase.addItem("IN THE PINK", 1400);
				menuBase.addItem("RED LEADER", 1700);
				menuBase.addItem("SUPER PICK UP", 2020);
				menuBase.addItem("BACK TO MAIN MENU", 2450);
				// This is the index of the back item; menuCallback treats any item at or above it
				// as not a car.
				totalMenuItems = 7;
				break;
			case 1:
				//---INIT LINK
				menuBase.Init();
				menuBase.setCallback(gameObject);
				//---CONFIG
				menuBase.setMenuOffset(10);
				
				//---ADD MENU ITEMS TEXT LEFT
				menuBase.addItem("AUTOMATIC", 45);
				menuBase.addItem("MANUAL", 310);
				break;
		}
	}
	
	private void menuHit (int whichNum)
	{
		Debug.Log("ITEM HIT "+whichNum+" ON MENU "+currentMenu);
		Debug.Log("currentLocked="+currentLocked);
		// A locked car can't be chosen, but item 7 (back) and the gearbox items still go through.
		if(currentLocked && whichNum < 7)
		{
			return;
		}
		switch(whichNum)
		{
			// Every car item does the same thing. The highlighted car is already spawned and
			// stored, so this only freezes it (doneCarSelect stops checkLock and spawnCar) and
			// opens the gearbox menu.
			case 0:
				doneCarSelect = true;
				setMenu(1);
				break;
			case 1:
				doneCarSelect = true;
				setMenu(1);
				break;
			case 2:
				doneCarSelect = true;
				setMenu(1);
				break;
			case 3:
				doneCarSelect = true;
				setMenu(1);
				break;
			case 4:
				doneCarSelect = true;
				setMenu(1);
				break;
			case 5:
				doneCarSelect = true;
				setMenu(1);
				break;
			case 6:
				doneCarSelect = true;
				setMenu(1);
				break;
			case 7:
				//RETURN TO MAIN MENU
				menuControl.setMenu(0);
				break;
			case 10:
				// gameController reads gearbox1 at race start: 1 gives setTransmission(true) and 0
				// gives false.
				PlayerPrefs.SetInt("gearbox1", 1);
				//move to track
				menuControl.setMenu(2);
				// Cleared so the lock check and preview spawning work again if this menu is shown
				// later.
				doneCarSelect = false;
				break;
			case 11:
				PlayerPrefs.SetInt("gearbox1", 0);
				//move to track
				menuControl.setMenu(2);
				doneCarSelect = false;
				break;
		}
	}

	public void menuCallback (int theItem)
	{
		Debug.Log("callback says menu is at "+theItem);
		theSelection = theItem;
		// Items 0 to 6 map to car_1 to car_7; for example, item 3 spawns car_4. The wrap checks
		// keep carNum within 1..totalCars, so a negative item gives car totalCars.
		if(theItem < totalMenuItems)
		{
			carNum = theItem + 1;
			if(carNum > totalCars) {
				carNum = 1;
			}
			if(carNum < 1) {
				carNum = totalCars;
			}
			spawnCar();
		}else{
			// Highlighting the back item removes the preview car.
			if(theCar != null)
			{
				Destroy(theCar);
			}
		}
		// Lock keys use the item index, so item 3 reads carLock3; gameController writes these keys
		// when a race is won.
		currentLocked = checkLock(theItem);
	}

	private bool checkLock (int aCar)
	{
		// Once a car is picked nothing counts as locked, so the gearbox items are never blocked.
		if (doneCarSelect) {
			return false;
		}
		// GetInt returns 0 for a missing key, so a car stays locked until its key is set above
		// zero.
		if(PlayerPrefs.GetInt("carLock"+aCar) > 0)
		{
			return false;
		}
		return true;
	}

	private void spawnCar ()
	{
		if (doneCarSelect) {
			return;
		}
		Debug.Log("SPAWN CAR "+carNum);
		// gameController.Start loads the race car from this pref.
		PlayerPrefs.SetInt("selectedCarNum", carNum);
		if(theCar != null)
		{
			Destroy(theCar);
		}
		theCar = (GameObject)Instantiate(Resources.Load("cars/car_"+carNum));
		theCar.transform.position = basePlace.transform.position;
		theCar.transform.rotation = basePlace.transform.rotation;
		// Parenting keeps the preview attached to basePlace.
		theCar.transform.parent  = basePlace.transform;
		
		//remove main_car_controller and rigidbody from the display car
		main_car_controller carPart = (main_car_controller)theCar.GetComponent("main_car_controller");
		
		// The controller and rigidbody are removed so the preview stands as a display model rather
		// than being driven or simulated by physics.
		carPart.disableHeadlamps();
		Destroy(carPart);
		Destroy(theCar.rigidbody);
	}
}
