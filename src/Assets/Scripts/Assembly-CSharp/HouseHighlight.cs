/*
 * Tints a house's highlight sprite blue or yellow when an observed source is selected, on top of
 * the base highlight behaviour. GetAlert records which kind of source was selected, and Update
 * then applies the matching material every frame, but only in the def game mode.
 */
using UnityEngine;

public class HouseHighlight : DefHighlight
{
    public Material blueHighlight;
    public Material yellowHighlight;
    private bool showWaterHighlight;
    private bool showElectroHighlight;

    /// <summary>
    /// True while either special flag is set, which tells a source-driven tint apart from the
    /// normal highlight.
    /// </summary>
    public bool IsSpecialHighlight {
        get {
            if ((showElectroHighlight) || (showWaterHighlight)) {
                return true;
            } else {
                return false;
            }
        }
    }

    public override void GetAlert(Observer sourse)
    {
        DefHighlight highlight = sourse.GetComponent<DefHighlight>();
        // A selected source that has a WaterTank component sets the water flag, and any other
        // selected source counts as electric. Deselecting any source clears both flags.
        if (highlight.IsSelected) {
            if (sourse.GetComponent<WaterTank>()) {
                showWaterHighlight = true;
            } else {
                showElectroHighlight = true;
            }
        } else {
            showWaterHighlight = false;
            showElectroHighlight = false;
        }
    }

    public override void MakeInvisible()
    {
        if (highlightSprite != null) {
            highlightSprite.layer = 8;
            highlightSprite.renderer.material = matAlpha;
        }
    }

    private void ShowWaterHighlight()
    {
        highlightSprite.renderer.material = blueHighlight;
        highlightSprite.layer = 0;
        highlightSprite.renderer.material.SetFloat("_Alpha", pointedAlpha);
    }

    private void ShowElectroHighliht()
    {
        highlightSprite.renderer.material = yellowHighlight;
        highlightSprite.layer = 0;
        highlightSprite.renderer.material.SetFloat("_Alpha", pointedAlpha);
    }

    protected override void Update()
    {
        // The base update runs first, so in def mode the special material is applied after it on
        // each frame.
        base.Update();
        if ((manager.curMode == LevelManager.GameMode.def)) {
            // Electric wins when both flags are set, because it is checked first.
            if (showElectroHighlight) {
                ShowElectroHighliht();
            } else if (showWaterHighlight) {
                ShowWaterHighlight();
            }
        }
    }
}
