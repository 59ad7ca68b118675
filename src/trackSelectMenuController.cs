/*
 * Runs the track picker by filling mudMenu with seven tracks plus a back item, each with an object
 * shown while it is selected. menuCallback tracks the highlighted item and whether its track is
 * locked. OnGUI draws a lock over locked tracks and a cup for the stored best finish. menuHit
 * loads the chosen track through sceneLoader or returns megaMenu to menus[1].
 */
using UnityEngine;

public class trackSelectMenuController : MonoBehaviour
{
    public mudMenu menuBase;
    public sceneLoader levelLoader;
    private int currentMenu;
    public Texture2D lockedGraphic;
    public GameObject track1;
    public GameObject track2;
    public GameObject track3;
    public GameObject track4;
    public GameObject track5;
    public GameObject track6;
    public GameObject track7;
    public GameObject comingSoon;
    public Texture goldCup;
    public Texture silverCup;
    public Texture bronzeCup;
    private megaMenu menuControl;
    private int theSelection;
    private bool currentLocked;
    private int totalMenuItems;
    private int currentTopPos;

    public void doInit()
    {
        setMenu(0);
        // The first track is always unlocked, whatever the first-run reset wrote.
        PlayerPrefs.SetInt("trackLock0", 1);
        // Loads the first track's best finish for the cup display; currentLocked itself is set in
        // menuCallback.
        checkLock(0);
        menuControl = (megaMenu)FindObjectOfType(typeof(megaMenu));
    }

    void OnGUI()
    {
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 800f, Screen.height / 600f, 1f));
        // Index 7, the back item, equals totalMenuItems and never shows the lock.
        if (currentLocked && theSelection != totalMenuItems)
        {
            GUI.DrawTexture(new Rect(350f, 165f, 128f, 256f), lockedGraphic);
        }
        // Best finishes 1, 2 and 3 draw gold, silver and bronze; 0 or any other value draws no
        // cup.
        if (currentTopPos == 1)
        {
            GUI.DrawTexture(new Rect(680f, 120f, 64f, 64f), goldCup);
        }
        else if (currentTopPos == 2)
        {
            GUI.DrawTexture(new Rect(680f, 120f, 64f, 64f), silverCup);
        }
        else if (currentTopPos == 3)
        {
            GUI.DrawTexture(new Rect(680f, 120f, 64f, 64f), bronzeCup);
        }
    }

    /// <summary>
    /// Returns true when the track is locked, meaning trackLock&lt;n&gt; is 0 or missing; it also
    /// sets currentTopPos as a side effect.
    /// </summary>
    bool checkLock(int aTrack)
    {
        currentTopPos = PlayerPrefs.GetInt("trackTopPos" + aTrack);
        Debug.Log("checkLock: currentTopPos=" + currentTopPos + " - " + aTrack);
        if (PlayerPrefs.GetInt("trackLock" + aTrack) > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// mudMenu sends this on each selection change with the plain item index and no offset.
    /// </summary>
    public void menuCallback(int theItem)
    {
        Debug.Log("callback says menu is at " + theItem);
        theSelection = theItem;
        // Stores 6, since totalMenuItems is 7.
        PlayerPrefs.SetInt("totalTracks", totalMenuItems - 1);
        currentLocked = checkLock(theItem);
    }

    public void setMenu(int aMenu)
    {
        currentMenu = aMenu;
        if (aMenu == 0)
        {
            menuBase.Init();
            menuBase.setCallback(gameObject);
            menuBase.setMenuOffset(0);
            menuBase.addItem("OLD FACTORY", 70f, track1);
            menuBase.addItem("SANDSTORMY ROAD", 450f, track2);
            menuBase.addItem("FOREST DAY", 850f, track3);
            menuBase.addItem("OLD FACTORY NIGHT", 1250f, track4);
            menuBase.addItem("SANDSTORMY ROAD NIGHT", 1750f, track5);
            menuBase.addItem("FOREST NIGHT", 2220f, track6);
            menuBase.addItem("FOREST HILL", 2570f, track7);
            menuBase.addItem("BACK TO TRUCK SELECT", 3000f, comingSoon);
            totalMenuItems = 7;
        }
    }

    void menuHit(int whichNum)
    {
        Debug.Log("ITEM HIT " + whichNum + " ON MENU " + currentMenu);
        // A press on a locked track is ignored; the back item passes because theSelection is 7.
        if (currentLocked && theSelection != totalMenuItems)
        {
            return;
        }
        switch (whichNum)
        {
            // Each track case hides every menu, stores the track index in currentTrack, then loads
            // its scene.
            case 0:
                menuControl.hideAll();
                PlayerPrefs.SetInt("currentTrack", 0);
                levelLoader.LoadLevel("oldfactory");
                break;
            case 1:
                menuControl.hideAll();
                PlayerPrefs.SetInt("currentTrack", 1);
                levelLoader.LoadLevel("sandstormyroad");
                break;
            case 2:
                menuControl.hideAll();
                PlayerPrefs.SetInt("currentTrack", 2);
                levelLoader.LoadLevel("forestroad_day");
                break;
            case 3:
                menuControl.hideAll();
                PlayerPrefs.SetInt("currentTrack", 3);
                levelLoader.LoadLevel("oldfactory_night");
                break;
            case 4:
                menuControl.hideAll();
                PlayerPrefs.SetInt("currentTrack", 4);
                levelLoader.LoadLevel("sandstormyroad_night");
                break;
            case 5:
                menuControl.hideAll();
                PlayerPrefs.SetInt("currentTrack", 5);
                levelLoader.LoadLevel("forestroad_night");
                break;
            case 6:
                menuControl.hideAll();
                PlayerPrefs.SetInt("currentTrack", 6);
                levelLoader.LoadLevel("foresthill_day");
                break;
            case 7:
                // Back returns megaMenu to menus[1].
                menuControl.setMenu(1);
                break;
        }
    }
}
