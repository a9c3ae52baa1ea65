/*
 * Collects every Mine at Start. Then, after the base update each frame and unless the level is
 * completed, it checks that all mines are built, ore is earned and shopping is done, granting
 * achievement 12 and ending the level when all three hold.
 */
using UnityEngine;

public class ProvinceLevel53 : AbstractLevel 
{
    private bool m1;
    private bool m2;
    private bool m3;
    private Mine[] mines;

    protected override void Start() {
        base.Start();

        this.mines = FindObjectsOfType(typeof(Mine)) as Mine[];
        MissionShopping(2, 3);
    }

    protected override void Update () 
    {
        base.Update ();

        if (manager.curMode == LevelManager.GameMode.levelCompleted) return;

        this.m1 = Mission1();
        this.m2 = EarnOre(1);
        this.m3 = MissionShopping(2, 3);
        if (m1 && m2 && m3) {
            var player = BasePlayer.Instance.ActivePlayer;
            player.GetAchivment(12);//Добыть руду и закупиться (53)
            EndLevel();
        }
    }

    private bool Mission1() {
        // No mines in the scene means this passes at once.
        foreach (var mine in this.mines)
        {
            if (!mine.isBuild) {
                return false;
            }
        }

        manager.dialog.missions[0].MarkAsDone();
        return true;
    }
}
