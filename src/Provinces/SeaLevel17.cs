/*
 * Ends the level once every bonus box present at start has been destroyed. The first such frame
 * marks mission 0, grants achievement 4 and shows dialog 1, and a later frame with no dialog
 * playing ends the level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SeaLevel17 : AbstractLevel 
{
    private readonly List<BonusBox> bonusbox = new List<BonusBox>();
	private bool m1;
	private bool d1sh;

    protected override void Start() {
        base.Start();

        this.bonusbox.AddRange(FindObjectsOfType(typeof(BonusBox)) as BonusBox[]);
    }

    protected override void Update() 
	{
		base.Update();

        if (manager.curMode == LevelManager.GameMode.levelCompleted) return;

	    this.m1 = Mission1();
        if (!m1) return;
        if (!this.d1sh) {
            this.d1sh = true;
            this.manager.dialog.ShowDialog(1);
        }
        else if (!manager.dialog.IsDialogPlaying) EndLevel();
	}
	
	bool Mission1() 
	{
	    // Destroyed boxes compare equal to null, so with no boxes found this mission passes on the
	    // first frame.
	    if (this.bonusbox.Any(b1 => b1 != null)) {
            return false;
        }
        this.manager.dialog.missions[0].MarkAsDone();
            var player = BasePlayer.Instance.ActivePlayer;
            player.GetAchivment(4);
        return true;
	}
}
