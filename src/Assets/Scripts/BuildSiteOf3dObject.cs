/*
 * Shows a site's construction stage by keeping one object of a list active at a time. Start hides
 * all but the first, and ChangeView chooses the active one from progress.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 
/// СТРОИТЕЛЬСТВО СОСТОИТ ИЗ ЭТАПОВ!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!
/// 
/// </summary>
public class BuildSiteOf3dObject : University 
{
	
	// список объектов, разделенных на этапы строительства
    public List<GameObject> states = new List<GameObject>();

    // погнали!
    protected override void Start()
    {
        base.Start();
        for (int i = 1; i<states.Count;i++)
        {
            states[i].active = false;
        }
        currentSpriteNum = 0;
    }


    protected override void ChangeView()
    {
        // смена спрайтов
        int ind = Mathf.RoundToInt((this.progress) * (states.Count - 1));
        
        if (ind != currentSpriteNum)
        {
            states[currentSpriteNum].SetActiveRecursively(false);
            states[ind].SetActiveRecursively(true);
            this.currentSpriteNum = ind;
        }
    }
}
