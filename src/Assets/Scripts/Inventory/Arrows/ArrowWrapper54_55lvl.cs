/*
 * Extends showing and hiding so that every object in icons moves with the arrow between layer 0
 * and layer 8.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowWrapper54_55lvl : Arrow {
	public List<GameObject> icons;

	public override void ShowArrow()
	{
		base.ShowArrow();
		foreach (GameObject icon in icons){
			icon.layer = 0;
		}
	}
	
	public override void HideArrow()
	{
		base.HideArrow();
		foreach (GameObject icon in icons){
			icon.layer = 8;
		}
	}
}
