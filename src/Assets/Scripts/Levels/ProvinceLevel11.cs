/*
 * Ends the level after all bonus boxes found at start are gone, the water-upgrade and
 * food-delivery goals have held, and dialog 1 has played and finished. Each goal latches once
 * true.
 */
using System.Collections.Generic;
using UnityEngine;


public class ProvinceLevel11 : AbstractLevel
{
    
    bool m1;
    bool m2;
    bool m3;

    bool d1sh = false;

    List<BonusBox> bb = new List<BonusBox>();

    protected override void Start()
    {
        base.Start();
        // Only the boxes present at start are tracked.
        bb.AddRange( FindObjectsOfType(typeof(BonusBox)) as BonusBox[]);
    }
	
	protected override void Update()
	{
		if (manager.curMode != LevelManager.GameMode.levelCompleted)
        {
            if (!m1) m1 = Mission1();
            if (!m2) m2 = MissionWaterUpgrade(1, 3);
            if (!m3) m3 = MissionFoodDelivery(2, 3);

            if (m1 && m2 && m3)
            {
                if (!d1sh)
                {
                    d1sh = true;
                    manager.dialog.ShowDialog(1);
                }
                else if ( d1sh && !manager.dialog.IsDialogPlaying )
                {
                    EndLevel();
                }
            }

        }

        base.Update();
	}
	
	/// <summary>
	/// Destroyed boxes compare equal to null under Unity's object equality, so the goal is met once
	/// every tracked box is destroyed; with no boxes at start, it is met at once.
	/// </summary>
	private bool Mission1( )
    {
        foreach(BonusBox box in bb )
        {
            if ( box != null )
            {
                return false;
            }
        }
        manager.dialog.missions[0].MarkAsDone();
        return true;
    }
}
