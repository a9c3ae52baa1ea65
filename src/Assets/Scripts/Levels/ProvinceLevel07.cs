/*
 * Tracks the watermill repair, the thug leaving and food deliveries. The third mission entry stays
 * hidden until the thug first starts getting without taking a big penalty, which also plays dialog
 * 1; dialog 2 plays when the thug goes away after that. When the watermill is no longer broken,
 * dialog 3 plays once. From a later frame on, the level ends when all three goals hold and no
 * dialog plays.
 */
using UnityEngine;

public class ProvinceLevel07 : AbstractLevel {

    public Watermill watermill;

    public Thug thug;

    bool d1sh = false, d2sh = false, d3sh = false;

    public Waypoint2 bridge;

    protected override void Start()
    {
        base.Start();
        manager.dialog.missions[2].MakeInvisible();
        MissionFoodDelivery(1 , 5);
    }

    protected override void Update()
    {
        if (manager.curMode == LevelManager.GameMode.def)
        {
            bool m0 = Mission1();
            bool m1 = Mission2();
            bool m2 = MissionFoodDelivery( 1,5);
            // The first pass through this block only shows dialog 3, so EndLevel is reached one
            // frame after the watermill is fixed at the earliest.
            if (m0)
            {
                if (!d3sh)
                {
                    d3sh = true;
                    manager.dialog.ShowDialog(3);
                }
				else if( (m2 && m1 && m0) && !manager.dialog.IsDialogPlaying){
					EndLevel();
				}
            }
        }

        if (!d1sh && thug.IsGeting && !thug.IsTakingBigPenalty)
        {
            manager.dialog.missions[2].MakeVisible();
            d1sh = true;
            manager.dialog.ShowDialog(1 , true);
        }

        if (!d2sh && d1sh && thug.GoingAway)
        {
            d2sh = true;
            manager.dialog.ShowDialog(2);
        }

		base.Update();
    }

	bool Mission1()
	{
		if (watermill.currentState != Watermill.States.IsBroken)
		{
			manager.dialog.missions[0].MarkAsDone();
			return true;
		}
		return false;
	}

	bool Mission2()
	{
        // A destroyed thug also counts as gone, because Unity's overloaded null comparison treats
        // destroyed objects as null.
        if (thug == null || thug.GoingAway)
        {
            manager.dialog.missions[2].MarkAsDone();
            return true;
        }
        return false;
	}
}
