/*
 * Base for the highlight scripts. Start fetches the level manager and hides the sprite, and
 * visibility is toggled by moving the highlight sprite between layer 0 and layer 8.
 */
using UnityEngine;

public abstract class AbstractHighlight : Observer
{
    protected LevelManager manager;
    public GameObject highlightSprite;

    protected virtual void Start()
    {
        manager = CommonActs.GetManager(this);
        MakeInvisible();
    }

    public virtual void MakeVisible()
    {
        if (highlightSprite != null) {
            highlightSprite.layer = 0;
        }
    }

    public virtual void MakeInvisible()
    {
        if (highlightSprite != null) {
            highlightSprite.layer = 8;
        }
    }
}
