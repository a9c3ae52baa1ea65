/*
 * Base for a broken building that workers repair. Start marks its waypoint broken and collects the
 * child BrokenBuildingPosition waypoints as free spots. OnWorkerArrived routes each arriving
 * worker to the last free spot. OnWorkerArrivedToBuildingPosition then records the worker, and the
 * subclass's CheckReadiness decides when StartConstruct begins the work. While constructing,
 * Update adds time to timer.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AbstractStateSwitcher : MonoBehaviour
{
	public GameObject spriteObj;
	public GameObject dustStorm;
	public float dustMinEmission;
	public float dustMaxEmission;

	protected LevelManager manager;
	protected Baza baza;
	protected bool orderedConstruction;
	protected bool isConstructing;
	protected List<Worker> workers = new List<Worker>();
	protected float timer;
	protected float constructionTime;

	private Waypoint2 thisWP;
	private List<Waypoint2> unusedPositions = new List<Waypoint2>();

	public bool OrderedConstruction { get { return orderedConstruction; } }
	public bool IsConstructing { get { return isConstructing; } }

	protected virtual void Start()
	{
		manager = CommonActs.GetManager(this);
		baza = manager.BazaGO.GetComponent<Baza>();
		thisWP = GetComponent<Waypoint2>();
		thisWP.SetStatus(Waypoint2.WPStatuses.isBrokenBuilding);
		workers.Clear();
		FreePositions();
	}

	protected virtual void Update()
	{
		if (isConstructing)
			timer += Time.deltaTime;
	}

	protected abstract void SetStatus();

	protected abstract void CheckReadiness();

	public abstract void OrderConstruction();

	// места для рабочих - дочерние BrokenBuildingPosition
	void FreePositions()
	{
		unusedPositions.Clear();
		foreach (Transform child in transform)
			if (child.GetComponent<BrokenBuildingPosition>() != null)
				unusedPositions.Add(child.GetComponent<Waypoint2>());
	}

	public void OnWorkerArrived(Worker newWorker)
	{
		int n = unusedPositions.Count - 1;
		// The last free spot is taken first; a worker arriving with no spot left throws.
		Waypoint2 wp = unusedPositions[n];
		unusedPositions.RemoveAt(n);
		newWorker.target = wp;
		newWorker.status = Worker.WorkerStatus.GoingToRepairPosition;
		newWorker.way = CommonActs.makeWay(thisWP, wp);
	}

	public void OnWorkerArrivedToBuildingPosition(Worker newWorker)
	{
		workers.Add(newWorker);
		CheckReadiness();
	}

	protected void StartConstruct()
	{
		foreach (Worker w in workers)
		{
			w.transform.LookAt(spriteObj.transform.position);
			// LookAt can tilt the worker toward the sprite; zeroing x keeps it upright.
			w.transform.eulerAngles = new Vector3(0, w.transform.eulerAngles.y, w.transform.eulerAngles.z);
			w.SetStatus(Worker.WorkerStatus.Repairing);
		}
		dustStorm.particleEmitter.enabled = true;
		dustStorm.particleEmitter.minEmission = dustMinEmission;
		dustStorm.particleEmitter.maxEmission = dustMaxEmission;
		timer = 0;
		isConstructing = true;
		// Spots are refilled once work starts, so later workers can be placed again.
		FreePositions();
	}

	// конец уровня: рабочие уходят, стройка доводится до конца
	void StopConstruct()
	{
		foreach (Worker w in workers)
			w.SetStatus(Worker.WorkerStatus.Waiting);
		workers.Clear();
		// timer jumps to constructionTime, the amount the construction runs toward.
		timer = constructionTime;
	}
}
