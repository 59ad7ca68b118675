/*
 * Switches between a set of menu objects, keeping one active. Start shows the optional splash for
 * splashTime seconds, then Init activates startMenu and sends it doInit. setMenu swaps to another
 * index the same way and shows the mudMenu strip again. hideAll hides the strip, the controls hint
 * and every menu.
 */
using UnityEngine;

public class megaMenu : MonoBehaviour
{
    public GameObject splashScreen;
    public GameObject[] menus;
    public int currentMenu;
    public int startMenu;
    public Texture menuControls;
    public mudMenu mudMenuControl;
    private bool hide;
    public int splashTime = 4;

    void OnGUI()
    {
        // Uses a virtual 1024 by 768 canvas, so the controls hint sits in the lower right at any
        // resolution.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 1024f, Screen.height / 768f, 1f));
        if (!hide)
        {
            GUI.DrawTexture(new Rect(860f, 550f, 160f, 92f), menuControls);
        }
    }

    void Start()
    {
        if (splashScreen != null)
        {
            splashScreen.SetActiveRecursively(true);
            Invoke("Init", splashTime);
        }
        else
        {
            Init();
        }
    }

    void Init()
    {
        if (splashScreen != null)
        {
            splashScreen.SetActiveRecursively(false);
        }
        menus[startMenu].SetActiveRecursively(true);
        menus[startMenu].SendMessage("doInit");
        currentMenu = startMenu;
    }

    public void setMenu(int aNum)
    {
        mudMenuControl.showMenu();
        // The old menu is deactivated before the new one is activated, so passing the current
        // index just restarts it.
        menus[currentMenu].SetActiveRecursively(false);
        menus[aNum].SetActiveRecursively(true);
        menus[aNum].SendMessage("doInit");
        currentMenu = aNum;
    }

    public void hideAll()
    {
        hide = true;
        mudMenuControl.hideMenu();
        for (int i = 0; i < menus.Length; i++)
        {
            menus[i].SetActiveRecursively(false);
        }
    }
}
