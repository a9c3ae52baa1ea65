/*
 * Runs a scripted mining level with three checks each frame: ore earnings, dynamite planting and
 * rock destruction. One-shot flags show dialogs 1 to 4 in order as progress is made. Earning ore
 * reveals the dynamite icon. Buying dynamite while no mine is built shows dialog 2 and sets every
 * mine's worker cap to zero. Planting needs that dialog to have fired and all mines to be built,
 * and it reveals the destroy button. The level ends only on a later frame, after dialog 4 has been
 * shown and no dialog is playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProvinceLevel50 : AbstractLevel {
    private bool m1;
    private bool m2;
    private bool m3;

    private bool d1sh;
    private bool d2sh;
    private bool d3sh;
    private bool atLeastOneMineBuilded;
    private bool allMinesBuilded;
    public DynamiteIcon icon;
    public DestroyButton button;

    public bool dynamiteBuyed;
    private bool d4sh;
    private readonly List<Mine> mines = new List<Mine>();

    protected override void Start() {
        base.Start();
        mines.AddRange(FindObjectsOfType(typeof(Mine)) as Mine[]);
    }

    protected override void Update() {
        if ((!(manager.curMode == LevelManager.GameMode.levelCompleted)) ) {
            m1 = EarnOre(0);
            m2 = MissionPlantDynamite();
            m3 = MissionDestroyRock();

            // With no mines found, neither loop runs, so both flags keep their previous values,
            // which start as false.
            foreach (var mine in this.mines) {
                if (mine.isBuild) {
                    atLeastOneMineBuilded = true;
                    break;
                } else atLeastOneMineBuilded = false;
            }

            foreach (var mine in this.mines) {
                if (!mine.isBuild) {
                    this.allMinesBuilded = false;
                    break;
                } else this.allMinesBuilded = true;
            }

            if (m1 && !d1sh) {
                this.icon.gameObject.active = true;
                d1sh = true;
                manager.dialog.ShowDialog(1);
            }

            // The d2sh flag set here is also a precondition of MissionPlantDynamite, so planting
            // cannot pass before this branch has run once.
            if (this.dynamiteBuyed && !this.atLeastOneMineBuilded && !d2sh) {
                d2sh = true;
                foreach (var mine in this.mines) {
                    mine.maxWorkers = 0;
                }
                manager.dialog.ShowDialog(2);
            }

            if (m2 && !d3sh) {
                d3sh = true;
                button.gameObject.active = true;
                manager.dialog.ShowDialog(3);
            }

            if (m1 && m2 && m3 && !manager.dialog.IsDialogPlaying) {
                if (!d4sh) {
                    d4sh = true;
                    manager.dialog.ShowDialog(4);
                }
                else EndLevel();
            }
        }

        base.Update();
    }

    private bool MissionDestroyRock() {
        if (this.button.Pressed) {
            manager.dialog.missions[2].MarkAsDone();
            var player = BasePlayer.Instance.ActivePlayer;
            player.GetAchivment(10);
            return true;
        } else {
            manager.dialog.missions[2].MarkAsUndone();
            return false;
        }
    }

    private bool MissionPlantDynamite() {
        if (this.dynamiteBuyed && d2sh && this.allMinesBuilded) {
            manager.dialog.missions[1].MarkAsDone();
            this.button.gameObject.active = true;
            return true;
        } else {
            manager.dialog.missions[1].MarkAsUndone();
            return false;
        }
    }
}
