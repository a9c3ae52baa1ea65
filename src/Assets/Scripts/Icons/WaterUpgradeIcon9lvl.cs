/*
 * Shows the water-upgrade icon and makes it clickable when a tank exists, the level's m2 flag is
 * set and no mail is held; otherwise hides it.
 */
using UnityEngine;


public class WaterUpgradeIcon9lvl : WaterUpgradeIcon
{
		protected override void OnIconIfHasTank ()
		{
			if (hasWaterTank)
			{
				if (manager.BazaGO.transform.parent.transform.parent.GetComponent <DesertLevel09> ().m2)
				{
					// Other house states leave the icon as it already is.
					if (house.status == House.HouseStates.simple || 
							house.status == House.HouseStates.elUpgraded) 
					{
						if (dm.status != DeliveriesManager.DeliveriesManagerStatuses.haveMail)
						{
							IconOn ();
							cantBeClicked = false;
						}
						else
						{
							IconOff ();
						}
					}
				}
				else
				{
					IconOff ();
				}
			}
			else
			{
				IconOff();
			}
		}
}
