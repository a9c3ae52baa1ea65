/*
 * Draws a software cursor icon at the mouse position through OnGUI, picking the texture by
 * cursorType, and switches the system cursor to match. Update sets showGUI each frame. With the
 * pointer outside the window, the system cursor is shown and no icon is drawn. Inside the window,
 * and only outside the editor, the system cursor is hidden whenever
 * BaseGameSettings.Instance.InGameCursor is set.
 */
using UnityEngine;

public class Cursor : MonoBehaviour {

    public enum CursorTypes { none, mailIcon, goods, money, mine}
    public CursorTypes cursorType;
    /// <summary>
    /// Width and height of the drawn icon in pixels. The none case draws the default icon at half
    /// this size, 16x16 with the defaults.
    /// </summary>
    public float cursorX = 32;
    public float cursorY = 32;

    public Texture defaultIcon;
    public Texture mailIcon;
    public Texture goods;
    public Texture money;
    public Texture mine;

    bool showGUI;

    // Use this for initialization
    void Start()
    {
        if (!Application.isEditor)
        {            
            Screen.showCursor = !BaseGameSettings.Instance.InGameCursor;
        }
        showGUI = true;

    }

    // Update is called once per frame
    void Update()
    {
        // Unity puts the mouse origin at the bottom-left corner, so any coordinate outside
        // 0..width or 0..height means the pointer has left the game window.
        if (Input.mousePosition.x > Screen.width || Input.mousePosition.y > Screen.height || Input.mousePosition.x < 0 || Input.mousePosition.y < 0)
        {
            Screen.showCursor = true;
            showGUI = false;
        }
        else
        {
            if (!Application.isEditor)
            {
                Screen.showCursor = !BaseGameSettings.Instance.InGameCursor;
            }
            showGUI = true;
        }

    }

    void OnGUI()
    {
        if (showGUI)
        {
            // A lower GUI.depth draws on top, so 0 keeps the icon above OnGUI scripts that use a
            // higher depth.
            GUI.depth = 0;
            switch (cursorType)
            {
                case CursorTypes.none:
                    if (BaseGameSettings.Instance.InGameCursor)
                    {
                        // GUI rects measure Y from the top, hence Screen.height minus the mouse Y.
                        // Here the icon's top-left corner sits on the pointer, and the icon is not
                        // centred.
                        GUI.DrawTexture(new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, cursorX/2, cursorY/2), defaultIcon);
                    }
                    if (!Application.isEditor)
                    {
                        Screen.showCursor = !BaseGameSettings.Instance.InGameCursor;
                    }
                    break;
                case CursorTypes.mailIcon:
                    // The icon is centred on the pointer: with the mouse at (100, 50) on a
                    // 600-pixel-high screen and cursorX/Y of 32, the rect starts at (84, 534) and
                    // is 32x32.
                    GUI.DrawTexture(new Rect(Input.mousePosition.x - Mathf.RoundToInt(cursorX / 2), Screen.height - Input.mousePosition.y - Mathf.RoundToInt(cursorY / 2), cursorX, cursorY), mailIcon);
                    break;
                case CursorTypes.goods:
                    GUI.DrawTexture(new Rect(Input.mousePosition.x - Mathf.RoundToInt(cursorX / 2), Screen.height - Input.mousePosition.y - Mathf.RoundToInt(cursorY / 2), cursorX, cursorY), goods);
                    break;
                case CursorTypes.money:
                    GUI.DrawTexture(new Rect(Input.mousePosition.x - Mathf.RoundToInt(cursorX / 2), Screen.height - Input.mousePosition.y - Mathf.RoundToInt(cursorY / 2), cursorX, cursorY), money);
                    break;
                case CursorTypes.mine:
                    GUI.DrawTexture(new Rect(Input.mousePosition.x - Mathf.RoundToInt(cursorX / 2), Screen.height - Input.mousePosition.y - Mathf.RoundToInt(cursorY / 2), cursorX, cursorY), mine);
                    break;
            }
        }
    }

}
