/*
 * Drives a tutorial level: each frame it polls three mission conditions, shows dialogs when bonus
 * boxes are collected and when the bridge opens, and then ends the level. Once the bridge mission
 * succeeds, the wagon is sent to its destination and waiting workers outside the base are
 * recalled; the level completes when the wagon has arrived and no dialog is playing. A typed key
 * sequence marks every mission done. All progress lives in boolean latches that only ever go from
 * false to true.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProvinceLevel04 : AbstractLevel {

    public Waypoint2 house1;
    public Waypoint2 house2;
    public Waypoint2 house3;
    public Waypoint2 unbuiltHouse;

    public SimpleObjectMover wagon;

    private bool m1;
    private bool m2;
    private bool m3;
    bool wagonSentToBase = false;

    bool d1sh = false;
    bool d2sh = false;

    public Waypoint2 bridge;

    string missionsCompletedCheatCode = "mis";

    string curSeq = string.Empty;
    string curChar = string.Empty;

    List<BonusBox> bonusBoxes = new List<BonusBox>();

    protected override void Start()
    {
        base.Start();
        manager.dialog.StartTurtorial();
        // Boxes are captured once here; collected boxes are destroyed later and then compare equal
        // to null in the list.
        bonusBoxes.AddRange(FindObjectsOfType(typeof(BonusBox)) as BonusBox[]);
    }
	
	protected override void Update()
	{
        if (manager.curMode != LevelManager.GameMode.levelCompleted)
        {
            // Each mission is polled only until it first reports success.
            if (!m1) m1 = Mission1();
            if (!m2) m2 = MissionFoodDelivery(1, 10);
            if (!m3) m3 = Mission3();

            if (Input.anyKeyDown)
            {
                // Must run before the key test so curChar holds the next expected character; any
                // other key press resets the sequence.
                GetNextCheatKey();

                if (Input.GetKeyDown(curChar))
                {
                    curSeq += curChar;
                }
                else
                {
                    curSeq = string.Empty;
                }
            }

            if (!d1sh)
            {
                bool allPicked = true;
                foreach (BonusBox box in bonusBoxes)
                {
                    if (box != null)
                    {
                        allPicked = false;
                        break;
                    }
                }
                if ( !manager.dialog.IsDialogPlaying && allPicked)
                {
                    d1sh = true;
                    manager.dialog.ShowDialog(1);
                }
            }

            // This runs every frame after the first dialog whenever no dialog is playing.
            if( d1sh && !manager.dialog.IsDialogPlaying){
                manager.dialog.EndTurtorial();
            }

            if (m1 && !d2sh)
            {
                d2sh = true;
                manager.dialog.ShowDialog(2);
            }

            // The wagonSentToBase latch sends the wagon and recalls workers just once.
            if(m1 && !wagonSentToBase)
            {
                wagonSentToBase = true;
                wagon.GoToDestinationWP();
                foreach(GameObject minerGO in baza.workersOutside)
                {
                    Worker worker = minerGO.GetComponent<Worker>();
                    // Only workers in the Waiting status are sent back.
                    if(worker != null && worker.status == Worker.WorkerStatus.Waiting)
                    {
                        worker.GoBack();
                    }
                }
            }

            if(m1 && wagon.arrived && !manager.dialog.IsDialogPlaying) {
                Debug.Log("arrived");
                EndLevel();
            }
        }
        base.Update();
	}

    private bool Mission1()
    {
        if (!bridge.isImpassable)
        {
            manager.dialog.missions[0].MarkAsDone();
            return true;
        }
        return false;
    }


    /// <summary>
    /// Succeeds only when no box in the list is still alive, and an empty list also counts as
    /// success.
    /// </summary>
    private bool Mission3()
    {
        if (bonusBoxes.Count > 0)
        {
            foreach (BonusBox box in bonusBoxes)
            {
                if(box != null)
                {
                    return false;
                }
            }
        }
        else
        {
            manager.dialog.missions[2].MarkAsDone();
            return true;
        }
        manager.dialog.missions[2].MarkAsDone();
        return true;
    }


    /// <summary>
    /// Example: after "m" and "i" match, curSeq is "mi" and curChar becomes "s"; once "mis" is
    /// typed, the next key press completes all missions, clears curSeq and resets curChar to "m".
    /// </summary>
    void GetNextCheatKey()
    {
        if (curSeq == missionsCompletedCheatCode)
        {
            curSeq = string.Empty;
            manager.dialog.missions[0].MarkAsDone();
            manager.dialog.missions[1].MarkAsDone();
            manager.dialog.missions[2].MarkAsDone();
            m1 = true;

        }
        curChar = missionsCompletedCheatCode[curSeq.Length].ToString();
    }
}
