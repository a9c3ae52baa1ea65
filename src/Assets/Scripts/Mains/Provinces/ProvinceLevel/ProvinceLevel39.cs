/*
 * Each frame until the level is completed, checks the build check for slot 0, the repair check for
 * slot 1 and the full-upgrade check for slot 2, and ends the level when all three pass in the same
 * frame. When the lightning attractor first counts as built, the scene's Decorations component is
 * flagged as fixed and given one fixed position.
 */
using UnityEngine;

public class ProvinceLevel39 : AbstractLevel
{
    public University lightningAttractor;
    protected override void Update ()
    {
        if (manager.curMode != LevelManager.GameMode.levelCompleted)
        {
            bool mission1 = Mission1();
            bool mission2 = MissionRepair(1);
            bool mission3 = MissionFullUpgrade(2);
            
            if (mission1 && mission2 && mission3) EndLevel();
        }
        
        base.Update();
    }
    bool Mission1()
    {
        // The Decorations lookup runs only while the cached reference is null. The FixedLightning
        // guard means the position is added once, not on every frame.
        if (MissionBuild(0, this.lightningAttractor))
        {
            if (this.decorations == null)
            {
                GameObject dec = GameObject.Find("Decorations");
                this.decorations = dec.GetComponent<Decorations>();
            }
            
            if (this.decorations != null && !this.decorations.FixedLightning)
            {
                this.decorations.FixedLightning = true;
                this.decorations.FixedLightningPosition.Add(new Vector2(87, 400));
            }
            
            return true;
        }
        
        return false;
    }
}
