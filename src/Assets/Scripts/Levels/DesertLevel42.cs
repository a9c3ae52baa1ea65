/*
 * Checks three level goals each frame while the level manager is in its def mode. Once all three
 * hold in the same frame, it grants achievement 9 to the active player and ends the level. The
 * first goal, once met, also sets a fixed-lightning flag on the scene's Decorations component and
 * adds one lightning position.
 */
using UnityEngine;

public class DesertLevel42 : AbstractLevel {

	public University lightningAttractor;

	protected override void Update ()
	{
		if(manager.curMode == LevelManager.GameMode.def){
			bool m0 = MissionBuild( 0 , lightningAttractor );
			if(m0){
				// The Decorations component is looked up by object name only on first need and
				// kept in the inherited field for later frames.
				if(decorations == null){
					GameObject decoGO = GameObject.Find("Decorations");
					decorations = decoGO.GetComponent<Decorations>();
				}
				// FixedLightning acts as a done flag, so the position is appended once even though
				// this block runs every frame the build goal holds.
				if(decorations != null && !decorations.FixedLightning ){
					decorations.FixedLightning = true;
					decorations.FixedLightningPosition.Add( new Vector2( 42.36038f , 250f ));
				}
			}

			bool m3 = MissionWaterUpgrade(1);
			bool m4 = HireCouriers(2,5);

			// All three results are recomputed every frame and not latched, so the level only ends
			// in a frame where all of them are true together.
			if( m0 && m3 && m4 ){
				BasePlayer.Player player = BasePlayer.Instance.ActivePlayer;
				player.GetAchivment( 9 );
				EndLevel();
			}
		}
		base.Update();
	}

}
