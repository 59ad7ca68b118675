/*
 * Implements a horizontal scrolling text menu whose items are joined into one label. The label
 * slides with SmoothDamp so the selected item sits at a fixed x. Update reads the Horizontal axis
 * and the Select or Handbrake buttons, then sends the registered callback object menuCallback on
 * each selection change and menuHit, with the index plus menuOffset, on a press. Controllers call
 * Init, setCallback and setMenuOffset, then addItem for each item, since Init clears the lists.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class mudMenu : MonoBehaviour
{
    public GUISkin gSkin;
    public GameObject menuMoveSound;
    public GameObject menuHitSound;
    /// <summary>
    /// menuItems, menuPositions and menuPops are parallel lists indexed by item; menuPops holds
    /// null for items without a popup object.
    /// </summary>
    private ArrayList menuItems;
    private ArrayList menuPositions;
    private ArrayList menuPops;
    private int totalItems;
    private string theMenuString;
    private float origMenuX;
    private float currentX;
    private int menuOffset;
    private float menuVel;
    private bool canMove;
    private int currentMenuItem;
    private int oldMenuItem;
    private GameObject callback;
    private bool doneFirstRun;
    private bool showTheMenu;
    private GameObject tempGO;
    public float menuY = 500f;
    public float menuOffsetStart = 340f;
    public bool loopAroundMenu = true;
    public float menuSmoothSpeed = 0.3f;
    private float menuX = 340f;

    public void Init()
    {
        menuItems = new ArrayList();
        menuPositions = new ArrayList();
        menuPops = new ArrayList();
        theMenuString = string.Empty;
        canMove = true;
        menuX = menuOffsetStart;
        origMenuX = menuX;
        // Starts the strip far to the right so it slides in to the first item.
        currentX = 1500f;
        totalItems = 0;
        oldMenuItem = 0;
        currentMenuItem = 0;
        menuOffset = 0;
        doneFirstRun = false;
        showTheMenu = true;
        // callback survives Init, and the controllers call Init before setCallback, so this
        // notifies the previously registered object, or nobody the first time.
        if (callback)
        {
            callback.SendMessage("menuCallback", 0, SendMessageOptions.DontRequireReceiver);
        }
    }

    public int getCurrentItem()
    {
        return currentMenuItem;
    }

    public void hideMenu()
    {
        showTheMenu = false;
    }

    public void showMenu()
    {
        showTheMenu = true;
    }

    public void setCallback(GameObject aGO)
    {
        callback = aGO;
    }

    public void addItem(string anItem, float aPos)
    {
        menuItems.Add(anItem);
        // Positions are stored boxed as float and unboxed with a float cast when read.
        menuPositions.Add(aPos);
        menuPops.Add(null);
        totalItems++;
        updateMenuString();
    }

    public void addItem(string anItem, float aPos, GameObject popper)
    {
        menuItems.Add(anItem);
        menuPositions.Add(aPos);
        menuPops.Add(popper);
        // Each popper starts hidden and is shown while its item is selected.
        popper.active = false;
        totalItems++;
        updateMenuString();
    }

    public void setMenuOffset(int anOff)
    {
        menuOffset = anOff;
    }

    void updateMenuString()
    {
        theMenuString = string.Empty;
        for (int i = 0; i < totalItems; i++)
        {
            theMenuString += (string)menuItems[i];
            if (i < totalItems - 1)
            {
                // Six spaces separate the labels in the single drawn string.
                theMenuString += "      ";
            }
        }
    }

    void OnGUI()
    {
        if (!showTheMenu)
        {
            return;
        }
        float itemPos = (float)menuPositions[currentMenuItem];
        // With menuOffsetStart 340 and the selected item at 650, menuX is -310, which shifts the
        // strip left by 310 virtual pixels.
        menuX = origMenuX - itemPos;
        if (!doneFirstRun && totalItems > 0)
        {
            if (menuPops[currentMenuItem] != null)
            {
                tempGO = (GameObject)menuPops[0];
                tempGO.active = true;
            }
            doneFirstRun = true;
        }
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 800f, Screen.height / 600f, 1f));
        if (gSkin)
        {
            GUI.skin = gSkin;
        }
        // Eases currentX toward menuX, carrying the velocity in menuVel between calls.
        currentX = Mathf.SmoothDamp(currentX, menuX, ref menuVel, menuSmoothSpeed);
        if (totalItems > 0)
        {
            GUI.Label(new Rect(currentX, menuY, 2800f, 50f), theMenuString);
        }
    }

    void Update()
    {
        if (!showTheMenu || totalItems == 0)
        {
            return;
        }
        if (Input.GetButtonUp("Select") || Input.GetButtonUp("Handbrake"))
        {
            Instantiate(menuHitSound, transform.position, Quaternion.identity);
            // The callback gets a page-unique code: item 2 with offset 50 arrives as 52.
            callback.SendMessage("menuHit", currentMenuItem + menuOffset);
        }
        // canMove is reset only when the axis returns to zero, so holding a direction moves one
        // item per push.
        if (Input.GetAxis("Horizontal") == 0f)
        {
            canMove = true;
        }
        if (canMove)
        {
            if (Input.GetAxis("Horizontal") > 0f && canMove)
            {
                currentMenuItem++;
                canMove = false;
            }
            if (Input.GetAxis("Horizontal") < 0f && canMove)
            {
                currentMenuItem--;
                canMove = false;
            }
        }
        // With five items and looping on, left from item 0 gives -1, which wraps to 4; with
        // looping off it stays at 0.
        if (currentMenuItem < 0)
        {
            if (loopAroundMenu)
            {
                currentMenuItem = totalItems - 1;
            }
            else
            {
                currentMenuItem = 0;
            }
        }
        if (currentMenuItem >= totalItems)
        {
            if (loopAroundMenu)
            {
                currentMenuItem = 0;
            }
            else
            {
                currentMenuItem = totalItems - 1;
            }
        }
        if (oldMenuItem != currentMenuItem)
        {
            updateMenuPosition();
        }
        oldMenuItem = currentMenuItem;
    }

    /// <summary>
    /// Runs only on a selection change: it swaps which popper is visible, recentres the strip,
    /// notifies the callback with the new index and spawns the move sound.
    /// </summary>
    void updateMenuPosition()
    {
        if (menuPops[oldMenuItem] != null)
        {
            tempGO = (GameObject)menuPops[oldMenuItem];
            tempGO.active = false;
        }
        if (menuPops[currentMenuItem] != null)
        {
            tempGO = (GameObject)menuPops[currentMenuItem];
            tempGO.active = true;
        }
        float itemPos = (float)menuPositions[currentMenuItem];
        menuX = origMenuX - itemPos;
        if (callback != null)
        {
            callback.SendMessage("menuCallback", currentMenuItem, SendMessageOptions.DontRequireReceiver);
        }
        Instantiate(menuMoveSound, transform.position, Quaternion.identity);
    }
}
