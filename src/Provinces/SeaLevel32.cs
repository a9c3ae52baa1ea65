using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class SeaLevel32 : AbstractLevel 
{
    public House hugoHouse;
    private bool d2sh;
    private bool d1sh;
    private bool m1;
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
            if (!this.m1) this.m1 = Mission1();
            var mission1 = MissionRepair(1);
            var mission2 = Mission3();

            if (this.m1 && !this.d1sh)
            {
                this.d1sh = true;
                this.manager.dialog.ShowDialog(1);
            }
            if (mission1 && this.m1 && mission2)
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

    bool Mission1()
    {
        var deliveriesManager = this.hugoHouse.GetComponent<DeliveriesManager>();
        if (deliveriesManager.foodDeliveryAmount > 0)
        {
            manager.dialog.missions[2].MarkAsDone();
            var player = BasePlayer.Instance.ActivePlayer;
            player.GetAchivment(7);
            return true;
        }
        return false;
    }
    
    bool Mission3()
    {
        if (blockedWPs.Any(wp => wp.isBlock))
        {
            return false;
        }
        
        manager.dialog.missions[0].MarkAsDone();
        return true;
    }
}
