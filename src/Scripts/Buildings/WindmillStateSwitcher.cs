/*
 * Drives the windmill repair. OrderConstruction asks Baza for workers and resources,
 * CheckReadiness starts construction once the required number of workers has arrived, and Update
 * advances a timer that switches the broken parts one by one until the windmill is rebuilt and the
 * workers are sent back. SetStatus shows either the parts or the whole sprite by moving them
 * between layers 0 and 8.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindmillStateSwitcher : AbstractStateSwitcher
{
		
		public List<GameObject> parts; // части разбитой мельницы
		public bool isBuild; // постройка мельницы

		protected override void Start ()
		{
			base.Start ();
			timer = 0;
			constructionTime = manager.windmillRepairingTime;
			SetStatus ();
		}
		
		protected override void Update ()
		{
			if (isConstructing)
			{
				timer+=Time.deltaTime;
				
				// когда протаймерило		
				if (timer>=constructionTime)
				{
					isBuild = true;
					SetStatus();

					foreach (Worker w in workers) {
						w.GoBack ();
					}

					isConstructing = false;
					orderedConstruction = false;

					dustStorm.particleEmitter.minEmission = 0;
					dustStorm.particleEmitter.maxEmission = 0;

				}else
				{
					// Maps progress to a part index, e.g. 5 parts at 2 s of 4 s gives
					// round(0.5*4)=2; parts switched on earlier frames stay on layer 0.
					int partIndex = Mathf.RoundToInt(timer/constructionTime*(parts.Count-1));
                    if (partIndex > 0) spriteObj.layer = 8;
					parts[partIndex].layer = 0;
				}
				
			}
			
		}
		
		
		public override void OrderConstruction()
		{
			if (baza.AssignWorkersToRepair (GetComponent<Waypoint2>(), manager.workersToRepairWindmill, manager.windmillRepairingOre, manager.windmillRepairingGold))
				orderedConstruction = true;

		}
		
		protected override void CheckReadiness()
		{
			if ( workers.Count==manager.workersToRepairWindmill )
			{
				StartConstruct();
			}
		}
		
		
		protected override void SetStatus ()
		{
			
			// установка состояния
			
			if (isBuild)
			{
				foreach (GameObject part in parts)
				{
					part.layer = 0;
				}
                spriteObj.layer = 8;
			}else
			{
				foreach (GameObject part in parts)
				{
					part.layer = 8;
				}
                spriteObj.layer = 0;
			}
		}

		public float GetConstructionProgress()
		{
			if (isConstructing)
			{
				return (timer/constructionTime);
			}else
			{
				return 0;
			}
		}
}
