/*
 * Ends the level in a def-mode frame where the lightning conductor is built and the repair and
 * water-upgrade checks pass; none of the three results are latched.
 */
using UnityEngine;

public class ProvinceLevel38 : AbstractLevel
{

	public University lighting_conductor;

	protected override void Start()
    {
		base.Start();
		MissionWaterUpgrade(2 , 3);
    }
	
	protected override void Update()
	{
		if (manager.curMode == LevelManager.GameMode.def)
        {
			bool m0 = Mission1();
			bool m1 = MissionRepair( 1 );
            bool m2 = MissionWaterUpgrade(2, 3);
			if( m0 && m1 && m2 ){
                EndLevel();
            }
        }
		base.Update();
	}
	
	/// <summary>
	/// Once the conductor is built, this sets the fixed-lightning flag on the Decorations object
	/// found by name and adds one position. The flag stops the position being added again, since
	/// this goal is re-checked every frame.
	/// </summary>
	private bool Mission1()
    {
		if (lighting_conductor.isBuild)
        {
			if(decorations == null){
				GameObject decoGO = GameObject.Find("Decorations");
				decorations = decoGO.GetComponent<Decorations>();
			}
			if(decorations != null && !decorations.FixedLightning ){
				decorations.FixedLightning = true;
				decorations.FixedLightningPosition.Add( new Vector2( -65f , 450f ));
			}
            manager.dialog.missions[0].MarkAsDone();
            return true;
        }
        return false;
    }

}
