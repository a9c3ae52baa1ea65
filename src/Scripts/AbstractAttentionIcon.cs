/*
 * Base for icons that blink by fading the material's "_Alpha" up to 0.7 and back down to 0, at one
 * unit per second. The blinking happens only in the default game mode while the object is on layer
 * 0; every other case puts the object back on layer 8.
 */
using UnityEngine;

public abstract class AbstractAttentionIcon : MonoBehaviour 
{
	protected LevelManager manager;
	protected bool isShowing = true;

	public bool workingAtTurtorial;

	protected virtual void Start () 
	{
		gameObject.layer = 8;
		manager = CommonActs.GetManager(this);
	}
	
	protected virtual void Update () 
	{
		// An icon not flagged for the tutorial is forced onto layer 8 while a tutorial runs.
		if (!workingAtTurtorial && manager.dialog.IsTurtorial)
			gameObject.layer = 8;
		
		if (manager.curMode == LevelManager.GameMode.def)
		{
			if (gameObject.layer == 0)
			{
				if (isShowing)
					renderer.material.SetFloat("_Alpha", renderer.material.GetFloat("_Alpha") + Time.deltaTime);
				else
					renderer.material.SetFloat("_Alpha", renderer.material.GetFloat("_Alpha") - Time.deltaTime);
				if (renderer.material.GetFloat("_Alpha") >= 0.7f)
				{
					isShowing = false;
				}
				else
					if (renderer.material.GetFloat("_Alpha") <= 0f)
						isShowing = true;
			}
			else
				gameObject.layer = 8;
		}
		else
			gameObject.layer = 8;
	}
}
