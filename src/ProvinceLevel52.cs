/*
 * Runs the base update first and then, unless the level is completed, ends it when the repair,
 * water and electric upgrade checks for slots 0 to 2 all pass. Achievement 11 is granted first
 * when a player is active.
 */
using UnityEngine;

public class ProvinceLevel52 : AbstractLevel 
{
    private bool m1;
    private bool m2;
    private bool m3;

    protected override void Update () 
    {
        base.Update ();

        if (manager.curMode == LevelManager.GameMode.levelCompleted) return;

        this.m1 = MissionRepair(0);
        this.m2 = MissionWaterUpgrade(1);
        this.m3 = MissionElUpgrade(2);

        if (m1 && m2 && m3) {
            var player = BasePlayer.Instance.ActivePlayer;
            if (player != null) {
                player.GetAchivment(11);//Улучшить водопровод (52)
            }
            EndLevel();
        }
    }
}
