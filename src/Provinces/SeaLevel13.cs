/*
 * Records which waypoints are blocked at Start. Then each frame until completion it checks a
 * repair mission, that those waypoints are all unblocked, and a gold target, granting achievement
 * 16 and ending the level once all three hold.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeaLevel13 : AbstractLevel 
{
	private readonly List<Waypoint2> blockedWPs = new List<Waypoint2>();
	
	protected override void Start ()
	{
		base.Start ();
        // Only waypoints blocked at this moment are tracked, so one blocked later never holds back
        // the first mission.
        foreach (var wp in manager.BazaGO.GetComponent<Baza>().wpContGO.GetComponent<WPContainer>().AllWaypoints)
        {
            if (wp.isBlock) blockedWPs.Add(wp);
        }
	}
	
    protected override void Update()
    {
        if (manager.curMode != LevelManager.GameMode.levelCompleted)
        {
            var mission2 = MissionRepair(1);
            var mission1 = Mission1();
            var mission3 = EarnGold(2);

            if (mission1 && mission2 && mission3) {
                var player = BasePlayer.Instance.ActivePlayer;
                player.GetAchivment(16);
                EndLevel();
            }
        }

        base.Update();
    }

	bool Mission2()
	{
		foreach (House house in this.houses)
		{
			if (house.status == House.HouseStates.broken) return false;
		}
		
		manager.dialog.missions[1].MarkAsDone();
		return true;
	}
	
	bool Mission1()
	{
		foreach (Waypoint2 wp in this.blockedWPs)
		{	
			if (wp.isBlock) return false;
		}
		
		manager.dialog.missions[0].MarkAsDone();
		return true;
	}
}
