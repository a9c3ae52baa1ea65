/*
 * Adds a lasting popup state to the inherited highlight. Pointing at the marker claims the
 * mission's popup slot. The popup then stays shown while the cursor is over the mission's box,
 * even after it leaves the marker. In default mode, or when there is no manager, the sprite is
 * shown, blinked or hidden.
 */
using UnityEngine;

public class MapHighlight : DefHighlight 
{
	private MapMission mission;
	private bool shouldBeShown;
	public bool SouldBeShown {get {return shouldBeShown;}}
	
	public bool mustBlink;
	private bool blinkIsOn;
	
	protected override void Start()
	{
		base.Start();
		mission = GetComponent(typeof(MapMission)) as MapMission;
	}
	
	protected override void Update()
	{
		if (isPointed)
		{
			mission.SetLevelShown();
			shouldBeShown = true;
		}
		
		if (shouldBeShown)
		{
			Rect curBox = mission.Box;
			// Box is in GUI coordinates, where y runs downward, so the mouse y is flipped first;
			// the popup hides only when the cursor is off both the box and the marker.
			if (!curBox.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, Input.mousePosition.z)) && !isPointed)
			{
				shouldBeShown = false;
			}
		}
		
		if (manager == null || manager.curMode == LevelManager.GameMode.def)
		{
			if (shouldBeShown)
			{
				MakeVisible();
			}
			else if (mustBlink)
			{
				MakeBlink();
			}
			else
			{
				MakeInvisible();
				highLightStateTimer = 0f;
			}
		}
	}
	
	void OnMouseExit()
	{
		isPointed = false;
		Rect curBox = mission.Box;
		// Leaving the marker straight into the popup box keeps the popup open.
		if (curBox.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, Input.mousePosition.z)))
		{
			mission.SetLevelShown();
			shouldBeShown = true;
		}
	}
	protected void MakeBlink()
	{
		highlightSprite.renderer.material = matAlpha;
		// The timer counts up each frame; each time it reaches highLightStateMaxTime it resets and
		// visibility flips, so one on-plus-off cycle takes twice that time.
		highLightStateTimer += Time.deltaTime;
		if (highLightStateTimer >= highLightStateMaxTime)
		{
			highLightStateTimer = 0f;
			if (!blinkIsOn)
			{
				MakeVisible();
				blinkIsOn = true;
			}
			else
			{
				MakeInvisible();
				blinkIsOn = false;
			}
		}
	}
}
