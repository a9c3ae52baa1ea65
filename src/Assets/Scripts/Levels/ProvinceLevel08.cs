/*
 * Runs the water-tank tutorial alongside three goals: at least two ready tanks, a water-upgrade
 * check, and any proposal chosen through the Baza, which an event handler records in m3. Dialogs 1
 * to 3 step the player through a tutorial house, a tutorial tank and a utility charge. For the
 * charge step, one house is kept alive with UtilityCargeEndlessLife until that dialog ends. When
 * all goals hold, the last dialog in the list plays, and the level ends after it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ProvinceLevel08 : AbstractLevel {

    public List<WaterTank> waterTanks = new List<WaterTank>();

    public House turtorialHouse;
    public WaterTank turtorialWaterTank;

    bool d1sh = false;
    bool d2sh = false;
    bool d3sh = false;
    bool finalDialIsPlayed = false;

    bool m1;
    bool m2;
    bool m3;

    House house;

    bool next = true;

    public Arrow arrow;

    protected override void Start()
    {
        base.Start();
        // Replaces any inspector-assigned tanks with every WaterTank found in the scene at start.
        waterTanks.Clear();
        waterTanks.AddRange(FindObjectsOfType(typeof(WaterTank)) as WaterTank[]);
        manager.dialog.StartTurtorial();
        // Any chosen proposal, bought or sold, sets m3, and nothing here resets it.
        baza.OnProposalChosenEvent += (sender, proposal) =>
        {
            m3 = true;
        };
        MissionWaterUpgrade( 1 , 3);
    }


	protected override void Update()
	{
        if (!manager.dialog.IsDialogPlaying &&  turtorialHouse.status == House.HouseStates.simple && !d1sh)
        {
            d1sh = true;
            manager.dialog.ShowDialog(1);
        }
        if ( turtorialWaterTank.status == WaterTank.WaterTankStatuses.ready && !d2sh )
        {
            DeliveriesManager dm = turtorialHouse.GetComponent<DeliveriesManager>();
            // Waits until no courier is serving the tutorial house before ending its mail
            // delivery, so dialog 2 can come later than the tank becoming ready.
            if (dm.ServingCourier == null)
            {
                dm.EndMailDelivery();
                d2sh = true;
                manager.dialog.ShowDialog(2, true);
            }
        }

        if (d2sh && !d3sh)
        {
            // Picks the first house whose utility charge is ready and pins its charge with
            // UtilityCargeEndlessLife; if none is ready yet, the search repeats next frame.
            foreach(House curHouse in houses)
            {
                if (curHouse.utilityChargeReady)
                {
                    house = curHouse;
                    house.UtilityCargeEndlessLife = true;
                    break;
                }
            }
            if(house) {
                d3sh = true;
                manager.dialog.ShowDialog(3, true);
            }
        }

        // next lets the dialog advance only once, on the first frame the charge icon is clicked.
        if (house && house.utilityChargeIconClicked && next)
        {
            next = false;
            manager.dialog.Next_dialog_state();
        }

        // When dialog 3 is over, the pinned house is released and the reference cleared, so the
        // click check above no longer fires.
        if (d3sh && !manager.dialog.IsDialogPlaying)
        {
            if(house) house.UtilityCargeEndlessLife = false;
            house = null;
        }

        if( d1sh && d2sh && !manager.dialog.IsDialogPlaying){
            manager.dialog.EndTurtorial();
        }


		if (manager.curMode == LevelManager.GameMode.def)
        {
            m2 = MissionWaterUpgrade(1, 3);
            m1 = Mission1();
            if (m3 && !manager.dialog.missions[2].IsDone)
            {
                manager.dialog.missions[2].MarkAsDone();
            }
            if (m1 && m2 && m3)
            {
                if (!finalDialIsPlayed)
                {
                    finalDialIsPlayed = true;
                    // The last dialog in the list is treated as the final one; with 5 dialogs,
                    // index 4 is shown.
                    manager.dialog.ShowDialog(manager.dialog.dialogs.Count - 1);
                }
                else if (finalDialIsPlayed && !manager.dialog.IsDialogPlaying)
                {
                    EndLevel();
                }

            }
        }
        base.Update();
	}


	bool Mission1()
	{
        // Counts the tanks in the start snapshot whose status is ready; e.g. 3 tanks with 2 ready
        // passes.
        int readyTanksCount = waterTanks.Count(waterTank => waterTank.status == WaterTank.WaterTankStatuses.ready);
		if (readyTanksCount >= 2)
		{
			manager.dialog.missions[0].MarkAsDone();
			return true;
		}
		return false;
	}
}
