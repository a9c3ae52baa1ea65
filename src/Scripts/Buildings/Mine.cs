/*
 * Runs a mine that turns worker time into stored ore chunks while switching between production,
 * waiting and empty. Adding a worker starts production if there is storage room. Each time
 * progress reaches 1 a chunk is stored, and a full store moves the mine to waiting until a courier
 * pickup frees space. Production only runs once isBuild is set, which the MineStateSwitcher child
 * writes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Mine:AbstractWorkerAssignableBuilding 
{
	public bool isBuild = false;
	public MineStateSwitcher mss;
	public int oreChunksStoring = 0;
	public int maxOreChunksStoring = 1;
	public float firingDelay = 1;

	protected List<GameObject> oreChunkIcons = new List<GameObject>();
	
	public ParticleSystem smokeWorking;
	public ParticleSystem smokeBroken;
	public ParticleSystem lightEmitter;
	public bool useWorkerTime;
	public float waitWorkerTime;

	public int oreAmount = 0;

	public float EmptyMineIconLifetime;
	private float EmptyMineIconLifetime_elapsed;
	public bool showMineIcon;

	public bool isCourerSended = false;
	private float isMinerSendedTime = 0f;

	private float fireWaitTime;

	public float mineProgress { get { return progress; } }

	/// <summary>
	/// True for about three seconds after being set true, because Update counts the stored time
	/// down; setting false clears it at once.
	/// </summary>
	public bool isMinerSended {
		get {
			return isMinerSendedTime>0;
		}
		set {
			isMinerSendedTime = value ? 3 : 0;
		}
	}

	protected override void SetStatus(Status newStatus)
	{

		switch(newStatus)
		{

					case Status.production :
								showMineIcon = true;
								// Resuming from waiting starts a fresh cycle, so partial progress
								// and an old firing countdown do not carry over.
								if ( status == Status.waiting )
								{
									progress = 0.0f;
									currentProductionTime = 0.0f;
									fireWaitTime = 0;
								}
								status = Status.production; 
								break;

				 	case Status.waiting :
								showMineIcon = true;
								status = Status.waiting; 
								break;

					case Status.empty :	
							 	// The icon is hidden when nothing is in progress and there is
							 	// room, and shown while a cycle is part done or the store is
							 	// exactly full.
							 	if ( (progress == 0) && (oreChunksStoring < maxOreChunksStoring) )
									{
										showMineIcon = false;
									}else if ( (progress != 0) || ( oreChunksStoring == maxOreChunksStoring) )
									{
										showMineIcon = true;
									}
								status = Status.empty; 

								break;
							
		}

		if(smokeWorking != null)
		{
			if(newStatus == Status.production)
			{
				smokeWorking.Play ();
			}else
			{
				smokeWorking.Stop ();
			}
		}
	}
	protected override void Start ()
	{
		base.Start ();
		if (lightEmitter != null)
			lightEmitter.Stop ();
		// A zero or negative amount set in the scene falls back to the manager's default.
		if(oreAmount <= 0 )
			oreAmount = manager.defaultOreAmount; 
	
		if (smokeBroken != null)
		{
			if (!isBuild)
			{
				smokeBroken.Play ();
			}else
			{	
				smokeBroken.Stop ();
			}
		}
		
		if(smokeWorking != null)
			smokeWorking.Stop ();

		EmptyMineIconLifetime_elapsed = EmptyMineIconLifetime;

		// Workers preset in the scene are taken back by one and re-added through AddWorker, so the
		// count is unchanged but status and icons get updated.
		if(workersWorking > 0) {
			workersWorking--;
			AddWorker();
		}
	}

	protected override void Update()
	{
		if(isBuild)
		{
			base.Update();

			if (this.status == Status.production)
			{
				// light
				if (lightEmitter!=null)
					lightEmitter.Play();

				// производство
				if (progress>=1)
				{
					OnOrechunkAdd();
				}
			}else
			{
				// light
				if (lightEmitter!=null)
					lightEmitter.Stop();
			}


			if (this.status == Status.waiting)
			{
				// With useWorkerTime set and waitWorkerTime of 5, workers are fired after the
				// store stays full for 5 seconds; the counter resets once space frees.
				if (oreChunksStoring>=maxOreChunksStoring )
				{
					if (useWorkerTime)
					{
						fireWaitTime += Time.deltaTime;
						if (fireWaitTime>=waitWorkerTime)
						{
							StartCoroutine(FireAll());
							fireWaitTime = 0;
						}
					}
				}else
					fireWaitTime = 0;
			}

			if (smokeBroken != null)
				if (smokeBroken.isPlaying)
					smokeBroken.Stop ();
		}

		// After EmptyMineIconLifetime seconds of being empty with no chunks, the icon is hidden
		// and the timer refilled for next time.
		if (showMineIcon &&  status == Status.empty && oreChunksStoring==0)
		{
			EmptyMineIconLifetime_elapsed-=Time.deltaTime;
			if (EmptyMineIconLifetime_elapsed<=0)
			{
				showMineIcon = false;
				EmptyMineIconLifetime_elapsed = EmptyMineIconLifetime;
			}


		}

		if(isMinerSended) {
			isMinerSendedTime -= Time.deltaTime;
		}
	}

	public void FireAllWorkers ()
	{
		StartCoroutine(FireAll());
	}

	IEnumerator FireAll ()
	{
		// Each pass clicks the first icon holding a miner or a miner being fired, then waits
		// firingDelay seconds, so workers leave one at a time.
		while (workersWorking>0)
		{
			foreach (GameObject mi in icons)
			{
				if (mi.GetComponent<MinerIcon>().status == MinerIcon.MinerIconStatus.miner || mi.GetComponent<MinerIcon>().status == MinerIcon.MinerIconStatus.fireMiner)
				{
					OnFilledWorkerIconClicked (mi.GetComponent<MinerIcon>());
					break;
				}
			}
			yield return new WaitForSeconds (firingDelay);
		}
	}

	public override void AddWorker()
	{
		workersWorking++;

		// если шахта до того стояла и ждала работника (к примеру - заказали кого - то несколько работников)
		if ( oreChunksStoring < maxOreChunksStoring)
			SetStatus(AbstractWorkerAssignableBuilding.Status.production);
        
		// Only the first icon still marked as ordered becomes a working miner.
		for (int i=0;i<icons.Count;i++)
		{
			MinerIcon mi = icons [i].GetComponent<MinerIcon>();
			if (mi.status==MinerIcon.MinerIconStatus.orderedMiner)
			{
				mi.status = MinerIcon.MinerIconStatus.miner;
				break;
			}
		}
	}

	protected override void FireWorker()
	{
		workersWorking--;

		if (workersWorking == 0)
			SetStatus(Status.empty);

		// A returning worker is spawned only when the parent has a WPContainer; it starts at the
		// mine, heads back to the base waypoint and is added to the base's outside list.
		WPContainer wp_container = transform.parent.GetComponent<WPContainer> ();
		if (wp_container)
		{
			Waypoint2 bazaWP = baza.GetComponent<Waypoint2> ();
			GameObject wGO = GameObject.Instantiate (manager.worker, transform.position, Quaternion.identity)as GameObject;
			wGO.transform.parent = manager.transform;
			Worker w = wGO.GetComponent<Worker> ();
		
			w.enabled = true;
			w.baseWP = bazaWP;
			w.init ();
			w.GoBack ();
			baza.workersOutside.Add(wGO.gameObject);
		}
	}

	protected virtual void OnOrechunkAdd()
	{
			oreChunksStoring++;

		if (oreChunksStoring>=maxOreChunksStoring)
		{
			SetStatus(Status.waiting);
		}

		progress = 0;
		currentProductionTime = 0;
	}	

	public override bool OrderWorker ()
	{
		Waypoint2 WP = gameObject.GetComponent<Waypoint2>();

		Waypoint2 bazaWP = baza.GetComponent<Waypoint2>();

		List<Waypoint2> wayToTarget = CommonActs.makeWay(bazaWP,WP);

		WayShowingSystem wss=transform.parent.GetComponent<WayShowingSystem>();
		TraceRenderer tr;
		// When ShowWay succeeds the trace is destroyed and a worker is requested only while there
		// is room; otherwise the trace is shown and false returned.
		if(wss.ShowWay(wayToTarget, WayShowingSystem.WayType.simple, out tr))
		{
			tr.Destroy();
			if ( oreChunksStoring < maxOreChunksStoring )
			{
				if ( baza.AssignWorkerToMine(GetComponent<Waypoint2>()))
				{
					return true;
				}
				else 
				{
					return false;
				}
			}
			else
			{
				baza.dialog.ShowMessage("GAME.MINE_IS_FULL");
				return false; 
			}
		}
		else
		{
			tr.Show(true);
			return false;
		}


	}

	public bool OnOrechunkIconClicked()
	{
		if ( baza.SendCourierToPickUp (GetComponent<Waypoint2>())) 
		{
			return true;
		}
		else 
		{
			return false;
		}
	}

	void PickedUp()
	{
		oreChunksStoring--;

		// A freed slot resumes production if workers remain; an empty mine re-applies empty so
		// icon visibility is recomputed with the new chunk count.
		if ( this.status == Status.waiting && workersWorking>0)
		{
			SetStatus(Status.production);
		}
		else if ( this.status == Status.waiting && workersWorking==0)
		{
			SetStatus(Status.empty);
		}
		else if (this.status==Status.empty)
		{
			SetStatus(Status.empty);
		}
		isCourerSended = false;
	}

}
