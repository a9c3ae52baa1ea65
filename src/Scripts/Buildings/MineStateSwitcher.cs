/*
 * Drives the repair of the parent mine: once enough workers arrive, a timer steps the sprite
 * through materials from broken to built, then marks the mine built and sets its workers waiting.
 * The built flag is kept here and pushed to the mine on each status change.
 */
using UnityEngine;
using System.Collections.Generic;

public class MineStateSwitcher : AbstractStateSwitcher
{
		Mine mine;
		MatSwitcher ms;
		public List<Material> materials;
		public List<Material> materialsWSM;
		protected bool isBuild; // суть та же, что и в шахте! но без нее все генерится неправильно
		
						
		
	#region functions
		
		protected override void Start ()
		{
			base.Start ();
			constructionTime = manager.mineRepairingTime;
			
			// достаем родительскую шахту, ее статус
			mine = transform.parent.GetComponent<Mine>();
			isBuild = mine.isBuild;

			ms = spriteObj.GetComponent<MatSwitcher>();
			
			// получаем ссылки на вэйпоинты зданий, влияем на изменения
			Waypoint2 selfWP = GetComponent<Waypoint2>();
			// Links this object's waypoint and the mine's first neighbor to each other in both
			// directions.
			Waypoint2 buildingWP = mine.GetComponent<Waypoint2>().neighbors[0];

			selfWP.neighbors.Add(buildingWP);
			buildingWP.neighbors.Add(selfWP);
			
			// проверяем состояния и задаем им визуальные элементы
			SetStatus();
		}
		
		
		
		protected override void SetStatus ()
		{
			// установка состояния
			mine.isBuild = isBuild;

			if (isBuild)
			{
				spriteObj.renderer.material = materials[materials.Count-1];
				ms.WSMMat = materialsWSM[materials.Count-1];
			}else
			{
				spriteObj.renderer.material = materials[0];
				ms.WSMMat = materialsWSM[0];
				// Setting the unbuilt look also fires every worker at the mine.
				mine.FireAllWorkers ();
			}
		}
		
		
		protected override void CheckReadiness()
		{
			// Construction starts only when the worker count equals manager.workersToRepairMine
			// exactly.
			if ( workers.Count==manager.workersToRepairMine )
			{
				StartConstruct();
			}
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
					foreach (Worker w in workers)
					{
						w.Wait ();
					}
										
					isConstructing = false;
					orderedConstruction = false;

					dustStorm.particleEmitter.minEmission =  0;
					dustStorm.particleEmitter.maxEmission = 0;
				}else
				{
					// The index grows with elapsed time: timer 1.5 of 3 with 4 materials gives
					// index 2; since timer is below constructionTime here, the index stays under
					// Count.
					spriteObj.renderer.material = materials[(int)(((timer/constructionTime)*materials.Count))];
					ms.WSMMat = materialsWSM[(int)(((timer/constructionTime)*materials.Count))];
				}
				
				
			}
			
		}
		
		
		public override void OrderConstruction()
		{
			// orderedConstruction is set only when the base accepts the workers, ore and gold.
			if (baza.AssignWorkersToRepair(GetComponent<Waypoint2>(),manager.workersToRepairMine, manager.mineRepairingOre , manager.mineRepairingGold))
			{
				orderedConstruction = true;
			}
		}
		
		
		public float GetConstructionProgress()
		{
			if (isConstructing)
			{
				// Fraction of the repair timer elapsed; 0 while not constructing.
				return (timer/constructionTime);
			}else
			{
				return 0;
			}
		}
	#endregion

}
