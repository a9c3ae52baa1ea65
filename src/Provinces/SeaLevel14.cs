/*
 * Tracks three missions: a power plant build, clearing every blocked waypoint, and the electric
 * upgrade check for slot 2 with argument 3. Each result is latched true once reached and is not
 * re-evaluated after that. When the plant is first built, the script simulates a press and release
 * on it and shows dialog 1. Dialog 2 shows once, on the first frame any house reaches the
 * electric-upgraded state. The level ends when all three missions are latched and no dialog plays.
 */
using UnityEngine;

public class SeaLevel14 : AbstractLevel 
{
	public PowerPlant pp;
	
	private bool m1;
	private bool m2;
	private bool m3;
	
	private bool d1sh;
	private bool d2sh;
	private GameObject arrow;
	
	protected override void Start ()
	{
		base.Start();
		MissionElUpgrade(2, 3);
	}

    protected override void Update()
    {
        if (manager.curMode != LevelManager.GameMode.levelCompleted)
        {
            if (!this.m1) this.m1 = Mission1();
            if (!this.m2) this.m2 = Mission2();
            if (!this.m3) this.m3 = MissionElUpgrade(2, 3);

            if (this.m1 && !this.d1sh) {
                this.d1sh = true;
                // SendMessage invokes methods named OnMouseDown and OnMouseUp on the plant's
                // components, which is the same entry point Unity uses for a mouse click.
                this.pp.SendMessage("OnMouseDown");
                this.pp.SendMessage("OnMouseUp");
                this.manager.dialog.ShowDialog(1);
            }
            if (!this.d2sh) {
                foreach (var house in this.houses)
                {
                    if (house.status == House.HouseStates.elUpgraded) {
                        this.d2sh = true;
                        this.manager.dialog.ShowDialog(2);
                        break;
                    }
                }
            }
            if (this.m1 && this.m2 && this.m3 && !manager.dialog.IsDialogPlaying) EndLevel();
        }

        base.Update();
    }

	bool Mission1()
	{
		if (this.pp.status != PowerPlant.PowerPlantStatuses.unbuilt)
		{
			manager.dialog.missions[0].MarkAsDone();
		    var player = BasePlayer.Instance.ActivePlayer;
            if (player != null) {
                player.GetAchivment(2);
            }
            else {
                Debug.LogError("can't get <<ActivePlayer>> at " + base.gameObject.name);
            }
			return true;
		}
		return false;
	}
	
	bool Mission2()
	{
		foreach (var wp in this.baza.wpContGO.GetComponent<WPContainer>().AllWaypoints)
		{
			if (wp.isBlock) return false;
		}
		
		manager.dialog.missions[1].MarkAsDone();
		return true;
		
	}
}
