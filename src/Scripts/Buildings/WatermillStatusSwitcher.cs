/*
 * Runs the build, repair and upgrade jobs of the parent Watermill. build, fix and upgrade ask Baza
 * to send workers to thisWP and pay ore and gold; if Baza accepts, the state becomes
 * waitingWorkers and the Positions pool is loaded. OnWorkerArrived gives each incoming worker a
 * free position and a path, and OnWorkerArrivedToBuildingPosition collects workers until
 * workersNeeded have gathered. checkReadiness then starts a timer whose length depends on the
 * watermill's state. Update advances that timer and, when it runs out, releases the workers, stops
 * the dust and moves the watermill to fixed or upgraded.
 */
using UnityEngine;
using System.Collections.Generic;

public class WatermillStatusSwitcher : MonoBehaviour
{
		public enum States {doingNothing, waitingWorkers, inProcess};
		
		public Waypoint2 thisWP;
		Watermill watermill;
		LevelManager manager;
		Baza baza;
		/// <summary>
		/// Seconds elapsed in the current process, read against constructMaxTime by Update and
		/// GetConstructionProgress.
		/// </summary>
		public float constructTimer;
		private float constructMaxTime;
		public States currentState;
		/// <summary>
		/// Set by StopConstruct and cleared by StartProcess, so the completion branch in Update
		/// runs once per process.
		/// </summary>
		bool ended = false;

		public int WorkersNeeded { get { return workersNeeded; } }
		
		/// <summary>
		/// Default that applies only until Start replaces it with the manager's value.
		/// </summary>
		int workersNeeded = 3;

		public List<GameObject> Positions = new List<GameObject>();
		/// <summary>
		/// Positions not yet handed out; OnWorkerArrived takes them from the end.
		/// </summary>
		List<GameObject> unusedPositions = new List<GameObject>();
		List<Worker> workers = new List<Worker>();

		private void Start()
		{
			manager = CommonActs.GetManager(this);
			baza = manager.BazaGO.GetComponent<Baza> ();
			currentState = States.doingNothing;
			watermill = transform.parent.GetComponent<Watermill> ();
			workersNeeded = manager.workersNeededForWatermill;
		}


		private void Update()
		{
			if (currentState == States.inProcess)
			{
				constructTimer+=Time.deltaTime;
				if (constructTimer>=constructMaxTime)
					{   if (!ended){
					StopConstruct();
						// A broken or build-area watermill ends as IsFixed; any other state, such
						// as a fixed one being upgraded, ends as IsUpgraded.
						if ((watermill.currentState == Watermill.States.IsBroken)||(watermill.currentState ==Watermill.States.IsBuildArea))
						{
						watermill.SetStatus (Watermill.States.IsFixed);
						}
						else
					{
						watermill.SetStatus (Watermill.States.IsUpgraded);
					}
								}
                }
			}
		}

		void StopConstruct()
		{
			foreach (Worker w in workers)
				{
					w.SetStatus (Worker.WorkerStatus.Waiting);
					unusedPositions = new List<GameObject>();
					workers = new List<Worker>();
				}
			// Zero emission stops new dust particles, while the emitter itself stays enabled.
			watermill.dustStorm.particleEmitter.minEmission = 0;
			watermill.dustStorm.particleEmitter.maxEmission = 0;

			ended = true;
			currentState = States.doingNothing;
		}
#region construct

		public void build()
		{	
			// The state changes only if Baza accepts the request with the build prices; fix and
			// upgrade differ only in the prices they pass.
			if (baza.AssignWorkersToRepair(thisWP, workersNeeded, manager.watermillBuildOrePrice, manager.watermillBuildGoldPrice))
			{
				currentState = States.waitingWorkers;
				unusedPositions.AddRange(Positions);
			}
		}

		public void fix()
		{
			if (baza.AssignWorkersToRepair(thisWP, workersNeeded, manager.watermillRepairOrePrice, manager.watermillRepairGoldPrice))
			{
				currentState = States.waitingWorkers;
				unusedPositions.AddRange(Positions);
			}
		}

		public void upgrade()
		{
			if (baza.AssignWorkersToRepair(thisWP, workersNeeded, manager.watermillUpgradeOrePrice, manager.watermillUpgradeGoldPrice))
			{
				currentState = States.waitingWorkers;
				unusedPositions.AddRange(Positions);
			}
		}


		public void OnWorkerArrived(Worker newWorker)
		{
			// Positions are taken from the end of the pool, so it must hold an entry for every
			// arriving worker; with an empty pool the index is -1 and the indexer throws.
			int index = unusedPositions.Count - 1;
			GameObject position = unusedPositions[index];
			unusedPositions.RemoveAt(index);
			newWorker.target = position.GetComponent<Waypoint2>();
			newWorker.status = Worker.WorkerStatus.GoingToRepairPosition;
			Waypoint2 worWayPoint = position.GetComponent<Waypoint2>();
			if (worWayPoint == null)
			{
				Debug.LogError("Cannot get Waypoint2 component from broken domik position waypoint by \"" + gameObject.name + "\"");
			}
			newWorker.way = CommonActs.makeWay(thisWP, worWayPoint);
		}

		public void OnWorkerArrivedToBuildingPosition(Worker newWorker)
		{
			workers.Add(newWorker);
			checkReadiness();

		}
#endregion construct

		void checkReadiness()
		{			
			
			// Exact match, so the process starts on the arrival that brings the count to
			// workersNeeded, and only if the watermill is broken, a build area or fixed.
			if (workers.Count == workersNeeded)
			{
				if (watermill.currentState == Watermill.States.IsBroken)
				{	
					StartProcess();
					// The duration is set after StartProcess but before the next Update reads it.
					constructMaxTime = manager.timeToRepairWatermill;
				}else if(watermill.currentState == Watermill.States.IsBuildArea)
				{
					StartProcess();
					constructMaxTime = manager.timeToBuildWatermill;
				}
					else if (watermill.currentState == Watermill.States.IsFixed )
				{
					StartProcess ();
					constructMaxTime = manager.timeToUpgradeWatermill;
				}

			}
		}

		void StartProcess()
		{	
			constructTimer = 0;
			ended = false;
			currentState = States.inProcess;
			for (int i=0;i<workers.Count;i++)
			{
				workers[i].transform.LookAt(watermill.Watermillsprite.transform.position);
				// Pitch is zeroed so each worker turns toward the sprite only around the vertical
				// axis.
				workers[i].transform.eulerAngles = new Vector3 (0f,workers[i].transform.eulerAngles.y,workers[i].transform.eulerAngles.z);
				workers [i].SetStatus (Worker.WorkerStatus.Repairing);
			}
			watermill.dustStorm.particleEmitter.enabled = true;
			watermill.dustStorm.particleEmitter.minEmission = watermill.dustMinEmission;
			watermill.dustStorm.particleEmitter.maxEmission = watermill.dustMaxEmission;
		}

		public float GetConstructionProgress()
		{
			if (currentState == States.inProcess)
			{
				// Fraction done, e.g. 3 s of a 12 s job gives 0.25.
				return (constructTimer/constructMaxTime);
			}else
			{
				return 0;
			}
		}
}
