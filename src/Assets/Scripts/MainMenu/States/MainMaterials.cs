/*
 * Materials page whose MainMenu-tagged clicks load TitlesScene.
 */
using UnityEngine;

public class MainMaterials : IMainMenu 
{
    #region Overrides

    public override void OnButtonClick(object sender, ButtonBehaviour.eButtonTag tag)
    {
        base.OnButtonClick(sender, tag);

		// The base handler's early return does not stop this override, so the scene loads even
		// with no players.
		if(tag==ButtonBehaviour.eButtonTag.MainMenu)
        {
            GameObject button = (GameObject)sender;
		    Application.LoadLevel("TitlesScene");
		}
    }

    #endregion
}
