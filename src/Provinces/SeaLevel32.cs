/*
 * Each frame until completion, tracks three missions: the waypoints blocked at Start all cleared,
 * a repair mission, and at least one food delivery to hugoHouse. Dialog 1 plays once as soon as
 * the delivery lands. Once all three hold, dialog 2 plays and the level ends after it finishes.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class SeaLevel32 : AbstractLevel 
{
    public House hugoHouse;
    private bool d2sh;
    private bool d1sh;
    private bool m3;
    private readonly List<Waypoint2> blockedWPs = new List<Waypoint2>();

    protected override void Start()
    {
        base.Start();

        foreach (var wp in this.manager.BazaGO.GetComponent<Baza>().wpContGO.GetComponent<WPContainer>().AllWaypoints)
        {
            if (wp.isBlock) {
                this.blockedWPs.Add(wp);
            }
        }
    }

    protected override void Update()
    {
        if (this.manager.curMode != LevelManager.GameMode.levelCompleted)
        {
            // The delivery result is latched in m3, so Mission3 and its achievement 7 stop running
            // after the first success.
            if (!this.m3) this.m3 = Mission3();
            var mission2 = MissionRepair(1);
            var mission1 = Mission1();

            // This dialog needs only the delivery, not the other two missions.
            if (this.m3 && !this.d1sh)
            {
                this.d1sh = true;
                this.manager.dialog.ShowDialog(1);
            }
            if (mission2 && this.m3 && mission1)
            {
                if (!this.d2sh) {
                    this.d2sh = true;
                    this.manager.dialog.ShowDialog(2);
                }
                else if (!manager.dialog.IsDialogPlaying) EndLevel();
            }
        }
        
        base.Update();
    }

    bool Mission3()
    {
        var deliveriesManager = this.hugoHouse.GetComponent<DeliveriesManager>();
        // hugoHouse must be assigned and carry a DeliveriesManager; the component is looked up
        // again on each call until the check succeeds.
        if (deliveriesManager.foodDeliveryAmount > 0)
        {
            manager.dialog.missions[2].MarkAsDone();
            var player = BasePlayer.Instance.ActivePlayer;
            player.GetAchivment(7);
            return true;
        }
        return false;
    }
    
    bool Mission1()
    {
        if (blockedWPs.Any(wp => wp.isBlock))
        {
            return false;
        }
        
        manager.dialog.missions[0].MarkAsDone();
        return true;
    }
}
