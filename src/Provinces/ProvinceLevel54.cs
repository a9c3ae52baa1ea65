/*
 * Ends the level when every water tank is built, no watermill is broken and every bonus box
 * present at start has been destroyed, with no dialog playing. Scene objects are gathered once in
 * Start. Dialog 1 is shown once, on the first frame the tanks are done while a watermill is still
 * broken.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProvinceLevel54 : AbstractLevel {
    private bool dialogShown;
    private bool m1;
    private bool m2;
    private WaterTank[] wt;
    private Watermill[] wm;
    private readonly List<BonusBox> bonusBoxes = new List<BonusBox>();

    protected override void Start() {
        base.Start();

        this.wt = FindObjectsOfType(typeof(WaterTank)) as WaterTank[];
        this.wm = FindObjectsOfType(typeof(Watermill)) as Watermill[];

        bonusBoxes.Clear();
        bonusBoxes.AddRange(FindObjectsOfType(typeof(BonusBox)) as BonusBox[]);
    }

    protected override void Update() {
        base.Update();

        if (manager.curMode == LevelManager.GameMode.levelCompleted) return;

        this.m1 = Mission1();
        this.m2 = Mission2();
        var m3 = Mission3();
        if (this.m1 && !this.m2 && !this.dialogShown) {
            this.dialogShown = true;
            manager.dialog.ShowDialog(1);
        }

        if (this.m1 && this.m2 && m3 && !manager.dialog.IsDialogPlaying) {
            this.EndLevel();
        }
    }

    private bool Mission3() {
        // Destroyed boxes compare equal to null, so this holds only once all of them are gone; an
        // empty list passes at once.
        if (bonusBoxes.Any(b => b != null)) return false;

        manager.dialog.missions[2].MarkAsDone();
        return true;
    }

    private bool Mission1() {
        // Tanks in any status other than unbuilt count as done, and with no tanks the mission
        // passes immediately.
        foreach (var t in wt)
        {
            if (t.status == WaterTank.WaterTankStatuses.unbuilt) {
                return false;
            }
        }

        this.manager.dialog.missions[0].MarkAsDone();
        return true;
    }
    private bool Mission2() {
        foreach (var m in wm)
        {
            if (m.currentState == Watermill.States.IsBroken) {
                return false;
            }
        }

        this.manager.dialog.missions[1].MarkAsDone();
        return true;
    }
}
