/*
 * Drives the title menu by filling the shared mudMenu with one of six pages, each given its own
 * offset of 0, 10, 20 and so on. mudMenu reports a press back through menuHit as the item index
 * plus that offset. menuHit decodes that code to switch pages, store audio and quality choices in
 * PlayerPrefs, quit, or ask megaMenu to show its second menu. doInit must run first, because it
 * seeds default prefs on the first run, builds page 0 and finds megaMenu.
 */
using UnityEngine;

[ExecuteInEditMode]
public class mainMenuController : MonoBehaviour
{
    public mudMenu menuBase;
    private int currentMenu;
    private string myName;
    public GameObject credits;
    public GameObject controls;
    public Texture2D parrotLogo;
    public GameObject musicGO;
    private megaMenu menuControl;

    /// <summary>
    /// Invoked three seconds after doInit to read the player name again.
    /// </summary>
    void checkName()
    {
        myName = statReporter.server_getPlayerName();
    }

    public void doInit()
    {
        myName = statReporter.server_getPlayerName();
        Invoke("checkName", 3f);
        // Any value other than 4, including the 0 returned when the key is missing, resets every
        // lock, best-finish and option pref and then writes 4, so this runs once.
        if (PlayerPrefs.GetInt("doneFirstRun") != 4)
        {
            Debug.Log("FIRST RUN, SETTING DEFAULT PREFS");
            for (int i = 0; i < 15; i++)
            {
                PlayerPrefs.SetInt("trackLock" + i, 0);
            }
            for (int i = 0; i < 5; i++)
            {
                PlayerPrefs.SetInt("trackTopPos" + i, 0);
            }
            for (int i = 0; i < 8; i++)
            {
                PlayerPrefs.SetInt("carLock" + i, 0);
            }
            PlayerPrefs.SetInt("FORCEQUALITY", 0);
            PlayerPrefs.SetInt("SFXVOL", 1);
            PlayerPrefs.SetInt("MUSICVOL", 1);
            PlayerPrefs.SetInt("doneFirstRun", 4);
        }
        else if (PlayerPrefs.GetInt("trackLock5") > 0 && PlayerPrefs.GetInt("trackTopPos5") == 1)
        {
            PlayerPrefs.SetInt("trackLock6", 1);
        }
        setMenu(0);
        // addItem deactivates only the popper objects themselves; this also turns off their
        // children.
        controls.SetActiveRecursively(false);
        credits.SetActiveRecursively(false);
        // This must be found before a GO RACE press, which calls menuControl.
        menuControl = (megaMenu)FindObjectOfType(typeof(megaMenu));
    }

    void OnGUI()
    {
        // Scales the GUI from a virtual 800 by 600 canvas; at 1600 by 1200 the logo lands at 1060,
        // 60 and is 512 by 256.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 800f, Screen.height / 600f, 1f));
        GUI.DrawTexture(new Rect(530f, 30f, 256f, 128f), parrotLogo);
    }

    public void setMenu(int aMenu)
    {
        // Init clears the previous page's items and selection, so add order alone sets each item's
        // index. The positions are horizontal offsets in the scrolling strip, and mudMenu lines
        // the selected one up with its anchor.
        currentMenu = aMenu;
        switch (aMenu)
        {
            case 0:
                menuBase.Init();
                menuBase.setCallback(gameObject);
                menuBase.setMenuOffset(0);
                menuBase.addItem("GO RACE", 15f);
                menuBase.addItem("GAME OPTIONS", 330f);
                // The controls and credits objects are shown only while their item is selected;
                // their presses (codes 2 and 3) do nothing here.
                menuBase.addItem("CONTROLS", 650f, controls);
                menuBase.addItem("CREDITS", 900f, credits);
                menuBase.addItem("EXIT", 1100f);
                break;
            case 1:
                menuBase.Init();
                menuBase.setCallback(gameObject);
                menuBase.setMenuOffset(10);
                menuBase.addItem("AUDIO", -10f);
                menuBase.addItem("GRAPHICS", 220f);
                menuBase.addItem("DONE", 435f);
                break;
            case 2:
                menuBase.Init();
                menuBase.setCallback(gameObject);
                menuBase.setMenuOffset(20);
                menuBase.addItem("EFFECTS", 10f);
                menuBase.addItem("MUSIC", 225f);
                menuBase.addItem("DONE", 430f);
                break;
            case 3:
                menuBase.Init();
                menuBase.setCallback(gameObject);
                menuBase.setMenuOffset(30);
                menuBase.addItem("EFFECTS ON", 30f);
                menuBase.addItem("EFFECTS OFF", 365f);
                break;
            case 4:
                menuBase.Init();
                menuBase.setCallback(gameObject);
                menuBase.setMenuOffset(40);
                menuBase.addItem("MUSIC ON", 20f);
                menuBase.addItem("MUSIC OFF", 335f);
                break;
            case 5:
                menuBase.Init();
                menuBase.setCallback(gameObject);
                menuBase.setMenuOffset(50);
                menuBase.addItem("AUTO QUALITY", 70f);
                menuBase.addItem("HIGH QUALITY", 455f);
                menuBase.addItem("MEDIUM QUALITY", 835f);
                menuBase.addItem("LOW QUALITY", 1205f);
                break;
        }
    }

    /// <summary>
    /// whichNum is the page offset plus the item index. On page 5 (offset 50), MEDIUM QUALITY is
    /// item 2, so 52 stores FORCEQUALITY 2 and sets the quality to Good.
    /// </summary>
    void menuHit(int whichNum)
    {
        Debug.Log("ITEM HIT " + whichNum + " ON MENU " + currentMenu);
        switch (whichNum)
        {
            // GO RACE leaves this controller and makes megaMenu activate menus[1].
            case 0:
                menuControl.setMenu(1);
                break;
            case 1:
                setMenu(1);
                break;
            case 4:
                Application.Quit();
                break;
            case 10:
                setMenu(2);
                break;
            case 11:
                setMenu(5);
                break;
            case 12:
                setMenu(0);
                break;
            case 20:
                setMenu(3);
                break;
            case 21:
                setMenu(4);
                break;
            case 22:
                setMenu(1);
                break;
            // Audio choices return to the audio page (menu 2); music changes also tell musicGO to
            // reread its volume.
            case 30:
                PlayerPrefs.SetInt("SFXVOL", 1);
                setMenu(2);
                break;
            case 31:
                PlayerPrefs.SetInt("SFXVOL", 0);
                setMenu(2);
                break;
            case 32:
                setMenu(2);
                break;
            case 40:
                PlayerPrefs.SetInt("MUSICVOL", 1);
                musicGO.SendMessage("updateVol");
                setMenu(2);
                break;
            case 41:
                PlayerPrefs.SetInt("MUSICVOL", 0);
                musicGO.SendMessage("updateVol");
                setMenu(2);
                break;
            case 42:
                setMenu(2);
                break;
            // Quality choices store 0 to 3 and return to the options page; AUTO and HIGH both
            // apply Beautiful.
            case 50:
                PlayerPrefs.SetInt("FORCEQUALITY", 0);
                setMenu(1);
                QualitySettings.currentLevel = QualityLevel.Beautiful;
                break;
            case 51:
                PlayerPrefs.SetInt("FORCEQUALITY", 1);
                setMenu(1);
                QualitySettings.currentLevel = QualityLevel.Beautiful;
                break;
            case 52:
                PlayerPrefs.SetInt("FORCEQUALITY", 2);
                setMenu(1);
                QualitySettings.currentLevel = QualityLevel.Good;
                break;
            case 53:
                PlayerPrefs.SetInt("FORCEQUALITY", 3);
                setMenu(1);
                QualitySettings.currentLevel = QualityLevel.Fastest;
                break;
        }
    }

    void loadGame()
    {
        Application.LoadLevel("carSelect");
    }
}
