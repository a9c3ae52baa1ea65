/*
 * Tracks three missions: every broken bridge among the base waypoints repaired, the full-upgrade
 * check for slot 1, and at least one bonus box gone. Boxes present at start are collected in
 * Start. Boxes spawned later are appended through the generator's creation event, which is
 * subscribed before the list is cleared and filled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProvinceLevel49 : AbstractLevel {
    private readonly List<BrokenBridge> bridges = new List<BrokenBridge>();
    private readonly List<BonusBox> bonusBoxes = new List<BonusBox>();

    protected override void Start() {
        base.Start();

        var generator = FindObjectOfType(typeof(BonusBoxGenerator)) as BonusBoxGenerator;
        if (generator != null) generator.OnBoxCreation += AddBox;

        bridges.Clear();
        bonusBoxes.Clear();

        foreach (var wayPoint in baza.wpContGO.GetComponent<WPContainer>().AllWaypoints) {
            var bridge = wayPoint.GetComponent<BrokenBridge>();
            if (bridge != null) bridges.Add(bridge);
        }

        bonusBoxes.AddRange(FindObjectsOfType(typeof(BonusBox)) as BonusBox[]);
    }

    protected override void Update() {
        if (manager.curMode != LevelManager.GameMode.levelCompleted) {
            var mission1 = MissionBridges();

            var mission2 = MissionFullUpgrade(1);

            var mission3 = Mission3();

            if (mission1 && mission2 && mission3) EndLevel();
        }

        base.Update();
    }

    private void AddBox(GameObject box) {
        bonusBoxes.Add(box.GetComponent<BonusBox>());
    }

    private bool Mission3() {
        // Destroyed Unity objects compare equal to null, so this passes as soon as any one tracked
        // box has been destroyed, even if others remain.
        if (bonusBoxes.Any(b => b == null)) {
            manager.dialog.missions[2].MarkAsDone();
            return true;
        }
        return false;
    }

    private bool MissionBridges() {
        // With no bridges found, the loop does nothing and the mission passes on the first frame.
        foreach (var bridge in this.bridges) if (bridge.status != BrokenBridge.BrokenBridgeStatuses.repaired) return false;

        manager.dialog.missions[0].MarkAsDone();
        return true;
    }
}
