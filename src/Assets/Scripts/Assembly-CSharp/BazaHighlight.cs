/*
 * Replaces the base click handler for the base building. It plays a sound that depends on the
 * level, and it selects the building only while no utility charge has started, without notifying
 * subscribers.
 */
using UnityEngine;
using System;

public class BazaHighlight : DefHighlight
{
    protected override void OnMouseDown()
    {
        // Parses the text after the first '_' in the level name, so "Level_3" gives 3 and plays
        // BazaStart; a suffix that is not a number throws.
        if (Convert.ToInt16(Application.loadedLevelName.Substring(Application.loadedLevelName.IndexOf('_') + 1)) < 5) {
            BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.BazaStart);
        } else {
            BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Baza);
        }
        Baza baza = gameObject.GetComponent<Baza>();
        if (!baza.utilityChargeGetingStarted) {
            if (canBeSelected && manager.curMode == LevelManager.GameMode.def) {
                isSelected = true;
                BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true);
            }
            mouseReleased = false;
        }
    }
}
