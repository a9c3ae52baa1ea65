/*
 * Ends the level when the airport is built, the full-upgrade check for slot 1 passes and the power
 * plant is no longer unbuilt. Start overwrites the power plant field with the first
 * WaterPowerPlant found in the scene. Mission1 grants achievement 8 on every frame the airport
 * counts as built.
 */
using UnityEngine;

public class SeaLevel36 : AbstractLevel 
{
	public University airport;
	public WaterPowerPlant powerPlant;

	protected override void Start()
	{
		base.Start();
		
		powerPlant = FindObjectOfType(typeof(WaterPowerPlant)) as WaterPowerPlant;
	}

    protected override void Update() {
        if (manager.curMode != LevelManager.GameMode.levelCompleted) {
            var mission1 = Mission1();

            var mission2 = MissionFullUpgrade(1);

            var mission3 = Mission3();

            if (mission1 && mission2 && mission3) EndLevel();
        }

        base.Update();
    }

	private bool Mission3() {
	    if (this.powerPlant.status == PowerPlant.PowerPlantStatuses.unbuilt)
	    {
	        return false;
	    }

	    manager.dialog.missions[2].MarkAsDone();
	    return true;
	}

	bool Mission1()
	{
		if (this.airport.isBuild)
		{
		    manager.dialog.missions[0].MarkAsDone();
		    var player = BasePlayer.Instance.ActivePlayer;
		    player.GetAchivment(8);
			return true;
		}
		
		return false;
	}
}
