/*
 * Leave-game page that toggles a confirmation popup whenever one of its observed buttons is
 * clicked. It skips the base handler, so it neither changes layers nor checks the player count.
 * The popup uses MainMenu's texture, styles and strings. "Yes" quits the application and "No"
 * closes the popup.
 */
using UnityEngine;

// Exit from game menu
public class MainLeave : IMainMenu
{
    // Class for product exit from main menu
    private bool showPopup;

    MainMenu mainmenu;
    public Vector2 popupTextOffset;
    public Vector2 okButtonOffset;
    public Vector2 cancelButtonOffset;

    private Vector2 popupTextOffsetTemp;
    private Vector2 okButtonOffsetTemp;
    private Vector2 cancelButtonOffsetTemp;

    public override void Start()
    {
        base.Start();
        mainmenu = transform.root.GetComponent<MainMenu>();

        // Keeps the inspector offsets, because OnGUI overwrites the public fields with scaled
        // values on every frame.
        popupTextOffsetTemp = popupTextOffset;
        okButtonOffsetTemp = okButtonOffset;
        cancelButtonOffsetTemp = cancelButtonOffset;
    }

    public override void OnButtonClick(object sender, ButtonBehaviour.eButtonTag tag)
    {
        if (!showPopup)
        {
            showPopup = true;
        }
        else
        {
            showPopup = false;
        }
    }

    private void OnGUI()
    {
        // Depth 0 draws above the button labels at depth 3.
        GUI.depth = 0;

        if (showPopup)
        {
            // Offsets are defined for a 768-pixel-wide screen. At width 1536, an offset of (50,
            // 20) becomes (100, 40).
            popupTextOffset = popupTextOffsetTemp * (Screen.width/768f);
            okButtonOffset = okButtonOffsetTemp * (Screen.width / 768f);
            cancelButtonOffset = cancelButtonOffsetTemp * (Screen.width / 768f);

            GUI.DrawTexture(new Rect(Screen.width / 2 - ((Screen.width / 768f) * (mainmenu.popupTex.width / 1.5f)) / 2, Screen.height / 2f - ((Screen.width / 768f) * (mainmenu.popupTex.height / 1.5f)) / 2,
                mainmenu.popupTex.width / 1.5f * (Screen.width / 768f), mainmenu.popupTex.height / 1.5f * (Screen.width / 768f)), mainmenu.popupTex);

            // The label box is the full scaled texture size, centred and then shifted by
            // popupTextOffset.
            GUI.Label(new Rect(Screen.width / 2 - ((Screen.width / 768f) * mainmenu.popupTex.width) / 2 + popupTextOffset.x,
                    Screen.height / 2 - ((Screen.width / 768f) * mainmenu.popupTex.height) / 2 + popupTextOffset.y,
                    mainmenu.popupTex.width * (Screen.width / 768f), mainmenu.popupTex.height * (Screen.width / 768f)), 
                    mainmenu.elementsNamesDictionary["popupLeaveGame"] as string, mainmenu.textStyleSmall);

            if (GUI.Button(new Rect(Screen.width / 2 + okButtonOffset.x,
                    Screen.height / 2 + okButtonOffset.y, 100f * (Screen.width / 768f), 55f * (Screen.width / 768f)),
                    mainmenu.elementsNamesDictionary["Yes"] as string, mainmenu.buttonStyle))
            {
                Application.Quit();
            }
            // "No" only hides the popup. Clicking the observed button again toggles it as well.
            if (GUI.Button(new Rect(Screen.width / 2 + cancelButtonOffset.x,
                    Screen.height / 2 + cancelButtonOffset.y, 100f * (Screen.width / 768f), 55f * (Screen.width / 768f)),
                    mainmenu.elementsNamesDictionary["No"] as string, mainmenu.buttonStyle))
            {
                showPopup = false;
            }
        }
    }
}
