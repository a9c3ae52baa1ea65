/*
 * Shows a pulsing icon over the base while its utility charge has started in the default game
 * mode, and hides it otherwise. While the base is hovered, the icon is reset to its original
 * scale.
 */
using UnityEngine;

public class BazaUtilityChargeIcon : AbstractHouseIcon {

	Baza baza;

	void Start () 
	{
		manager = CommonActs.GetManager(this);
		baza = transform.parent.GetComponent<Baza>();
		maxSize = transform.localScale.x * maxScale;
		growStep =(maxSize - transform.localScale.x) / pulseCycleTime / 2;
		origSize = transform.localScale.x;
		defaultMat = renderer.material;
	}
	
	void Update () 
	{
		if (manager.curMode == LevelManager.GameMode.def)
		{
			if (baza.utilityChargeGetingStarted)
			{
				IconOn();
				if (baza.Hovered)
					RestoreIcon();
				else
					AnimateIcon();
			}
			else
				IconOff();
		}
		else
			IconOff();
	}
	
}
