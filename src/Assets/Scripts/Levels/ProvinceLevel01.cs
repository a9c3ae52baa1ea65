/*
 * Runs the first tutorial level: it starts the tutorial, shows dialog 0, then each frame tracks
 * three goals and plays dialogs 1 to 5 as map objects change state. Each dialog is guarded by its
 * own d*sh flag so it plays once, and each goal result is latched in m1 to m3 once true. When the
 * third broken house reaches the simple state, the Baza organizes a mail delivery between two
 * houses. Dialog 3 follows once that delivery raises the receiving house's letter count, and the
 * tutorial ends after dialog 5 once no dialog plays.
 */
using System.Collections.Generic;
using UnityEngine;


public class ProvinceLevel01 : AbstractLevel {

	public float clickDeliveryTimeBefore;

	public Waypoint2 block1;
	public Waypoint2 brokenHouse1;
    public Waypoint2 brokenHouse2;
    public Waypoint2 brokenHouse3;
	public Waypoint2 brokenHouse4;
	public Waypoint2 simpleHouse5;
	public bool mailDelivered;
	public Waypoint2 bridge;

	private Statistics stats;

	bool d1sh = false;
	bool d2sh = false;
	bool d3sh = false;
	bool d4sh = false;
    bool d5sh = false;

	bool m1 = false;
	bool m2 = false;
	bool m3 = false;

	int mailDeliveryCount = 0;


	/// <summary>
	/// Fills manager, baza and the inherited houses list here; base.Start is not called, and the
	/// result of the MissionRepair call is discarded.
	/// </summary>
	protected override void  Start ()
	{
		manager = GetComponent<LevelManager>();
		baza = manager.BazaGO.GetComponent<Baza>();
		houses.AddRange( baza.Houses );
		manager.dialog.StartTurtorial();
		manager.dialog.ShowDialog( 0 );
		MissionRepair( 1 , 4);
	}


	protected override void Update ()
	{
		// Fetches the manager again if it is still null when Update runs.
		if( manager == null) manager = GetComponent<LevelManager>();

		if (manager.curMode != LevelManager.GameMode.levelCompleted)
		{
			// Each goal is evaluated only until it first returns true; after that the latched flag
			// keeps it true even if the underlying state changes back.
			if (!m1) m1 = Mission1();
			if (!m2) m2 = MissionRepair(1, 4);
			if (!m3) m3 = MissionMailDelivery(2, 1);

			if (m1 && m2 && m3)
			{
				EndLevel();
			}

            if (!block1.isBlock && !d1sh )
            {
                manager.dialog.ShowDialog(1);
                d1sh = true;
            }

            if (brokenHouse3.GetComponent<House>().stateSwitcher.currentState == House.HouseStates.simple && !d2sh )
			{
                manager.dialog.ShowDialog( 2 );
                DeliveriesManager dmb = brokenHouse3.GetComponent<DeliveriesManager>();
                DeliveriesManager dms = simpleHouse5.GetComponent<DeliveriesManager>();
                // Records the receiving house's letter count as a baseline before the delivery is
                // organized, so dialog 3 can detect the first letter that arrives after this
                // point.
                mailDeliveryCount = dms.letterDeliveryAmount;
                if (baza == null) baza = manager.BazaGO.GetComponent<Baza>();
                baza.OrganizeMailDeliveryForTutorial(dmb, dms);
                d2sh = true;
            }

            // Fires when the count rises above the baseline, e.g. a baseline of 0 and one
            // delivered letter gives 1 > 0; it also waits for dialog 2 to finish.
            if( d2sh && !d3sh && !manager.dialog.IsDialogPlaying && (simpleHouse5.GetComponent<DeliveriesManager>().letterDeliveryAmount > mailDeliveryCount) )
            {
                d3sh = true;
                manager.dialog.ShowDialog( 3 );
            }

            if (!bridge.isImpassable && !d4sh )
            {
                manager.dialog.ShowDialog( 4 );
                d4sh = true;
            }

            if (brokenHouse2.GetComponent<House>().stateSwitcher.currentState == House.HouseStates.simple && !d5sh )
			{
                manager.dialog.ShowDialog( 5 );
                d5sh = true;
			}

            // Runs on every frame once d5sh is set and no dialog plays, not just once.
            if( !manager.dialog.IsDialogPlaying && d5sh ){
                manager.dialog.EndTurtorial();
            }
		}

		base.Update();
	}


	/// <summary>
	/// Treats the bridge becoming passable as the first goal and marks the first mission entry
	/// done; since m1 latches, this runs on the first true result only.
	/// </summary>
	private bool Mission1()
	{
		if (!bridge.isImpassable)
		{
            manager.dialog.missions[0].MarkAsDone();
			return true;
		}
		return false;
	}


}
