/*
 * Shows a watermill in one of four states by swapping its sprite and WSM materials, toggling the
 * wheel object and, for every state but IsUpgraded, setting its waypoint status. Start caches the
 * highlight component and the base's dialog.
 */
using UnityEngine;

public class Watermill : MonoBehaviour
{
		public enum States {IsBroken, IsFixed, IsBuildArea, IsUpgraded};

		public Waypoint2 ThisWP;
		public WatermillStatusSwitcher switcher;

		public GameObject Watermillsprite; 
		public GameObject WatermillWheel;

		public GameObject dustStorm;
		public float dustMinEmission;
		public float dustMaxEmission;

		public States	currentState;
		
		public Material fixed_watermill;
		public Material broken_watermill;
		public Material upgraded_watermill;
		public Material BuildArea_watermill;

		public Material fixedWSM_watermill;
		public Material brokenWSM_watermill;
		public Material upgradedWSM_watermill;
		public Material BuildAreaWSM_watermill;
		GameObject wheel;
		Dialog dialog;
		DefHighlight highlight;

		
		private void Start()
		{
			highlight = GetComponent<DefHighlight>();
			// Needs the manager's BazaGO to carry a Baza component with a dialog.
			dialog = CommonActs.GetManager(this).BazaGO.GetComponent<Baza>().dialog;
		}
		
		private void OnMouseUp()
		{
			if (highlight.IsSelected)
			{
			}
		}
#region SetStatus

		/// <summary>
		/// Each state picks its own material pair; the wheel is active only when fixed or upgraded,
		/// and currentState always ends as the given state.
		/// </summary>
		public void SetStatus(States state)
		{
				switch (state)
			{
					case States.IsFixed :
								Watermillsprite.renderer.material = fixed_watermill;
								WatermillWheel.active = true;
					switcher.thisWP.SetStatus(Waypoint2.WPStatuses.isBrokenBuilding);
					Watermillsprite.GetComponent<MatSwitcher>().WSMMat = fixedWSM_watermill;
								break;

					case States.IsBroken :
								Watermillsprite.renderer.material = broken_watermill;
								WatermillWheel.active = false;
					switcher.thisWP.SetStatus(Waypoint2.WPStatuses.isBrokenBuilding);										
					Watermillsprite.GetComponent<MatSwitcher>().WSMMat = brokenWSM_watermill;
								break;

					// IsUpgraded leaves the waypoint status as it was.
					case States.IsUpgraded :
								Watermillsprite.renderer.material = upgraded_watermill;
								WatermillWheel.active = true;
					Watermillsprite.GetComponent<MatSwitcher>().WSMMat = upgradedWSM_watermill;
								break;

					case States.IsBuildArea :
						Watermillsprite.renderer.material = BuildArea_watermill;
						WatermillWheel.active = false;
					switcher.thisWP.SetStatus(Waypoint2.WPStatuses.isBuildArea);
						Watermillsprite.GetComponent<MatSwitcher>().WSMMat = BuildAreaWSM_watermill;
						currentState = state;
								break;
			}
			currentState = state;
		}
#endregion

}
