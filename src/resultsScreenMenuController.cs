/*
 * Builds a two-item mudMenu on the results screen and shows the controls hint; FINISHED loads the
 * menuJump scene and RETRY RACE reloads the current scene by its index.
 */
using UnityEngine;

public class resultsScreenMenuController : MonoBehaviour
{
    public mudMenu menuBase;
    public sceneLoader levelLoader;
    public Texture menuControls;
    private int theSelection;
    private int totalMenuItems;
    private int currentMenu;
    private bool showControls;

    public void doInit()
    {
        setMenu(0);
        // The hint stays hidden until doInit runs.
        showControls = true;
    }

    void OnGUI()
    {
        if (!showControls)
        {
            return;
        }
        // Uses the same 1024 by 768 virtual canvas and hint placement as megaMenu.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 1024f, Screen.height / 768f, 1f));
        GUI.DrawTexture(new Rect(860f, 550f, 160f, 92f), menuControls);
    }

    public void setMenu(int aMenu)
    {
        currentMenu = aMenu;
        if (aMenu == 0)
        {
            menuBase.Init();
            menuBase.setCallback(gameObject);
            menuBase.setMenuOffset(0);
            menuBase.addItem("FINISHED", 20f);
            menuBase.addItem("RETRY RACE", 310f);
            totalMenuItems = 6;
        }
    }

    /// <summary>
    /// The codes equal the item indexes because the offset is 0.
    /// </summary>
    void menuHit(int whichNum)
    {
        Debug.Log("ITEM HIT " + whichNum + " ON MENU " + currentMenu);
        switch (whichNum)
        {
            case 0:
                Application.LoadLevel("menuJump");
                break;
            case 1:
                Application.LoadLevel(Application.loadedLevel);
                break;
        }
    }
}
