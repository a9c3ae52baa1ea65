/*
 * Latches three goals in def mode (building the sandwalker university, a water upgrade, and hiring
 * workers) and ends the level once all three hold.
 */
using UnityEngine;


public class ProvinceLevel20 : AbstractLevel {

	public University sandwalker;

    bool m1;
    bool m2;
    bool m3;


    protected override void Start()
    {
        base.Start();
        MissionWaterUpgrade(1 , 4);
    }
	
	protected override void Update()
    {
        if (manager.curMode == LevelManager.GameMode.def)
        {
            if (!m1) m1 = Mission1();
            if (!m2) m2 = MissionWaterUpgrade(1, 4);
            if (!m3) m3 = HireWorkers(2, 3);

            if (m1 && m2 && m3)
            {
                EndLevel();
            }
        }
		base.Update();
	}

	
    /// <summary>
    /// Also grants achievement 1 to the active player; because m1 latches, this runs only on the
    /// first true result.
    /// </summary>
    private bool Mission1()
    {
		if (sandwalker.isBuild)
        {
            manager.dialog.missions[0].MarkAsDone();
			BasePlayer.Player player = BasePlayer.Instance.ActivePlayer;
			player.GetAchivment(1);
			return true;
        }
        return false;
    }

}
