/*
 * Base for buildings staffed by workers through a row of icons, one per worker slot. Each frame
 * Update adds or removes icons to match maxWorkers and advances production at a rate that grows
 * with the number of workers. It also keeps the icons ordered: occupied, then ordered, then empty,
 * sliding them into place. Clicking an empty icon asks Baza for a worker; clicking a filled one
 * fires a worker.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AbstractWorkerAssignableBuilding : MonoBehaviour
{
	public enum Status { production, waiting, empty }

	public Status status = Status.empty;
	public int workersWorking = 0;
	public int maxWorkers;
	public float baseWorkingTime;

	public GameObject minerIcon; // иконка рабочего, по одной на место
	public Vector3 iconsPosition;
	public Vector3 iconsStep;
	private const float iconMoveTime = 0.25f;

	protected LevelManager manager;
	protected Baza baza;
	protected float progress;
	protected float currentProductionTime;
	protected List<GameObject> icons = new List<GameObject>();
	protected ProgressBar progressBar;
	protected GameObject progressBarGO;
	protected bool isSwitching;

	protected virtual void Start()
	{
		manager = CommonActs.GetManager(this);
		baza = manager.BazaGO.GetComponent<Baza>();
		progressBar = GetComponentInChildren<ProgressBar>();
		if (progressBar != null)
			progressBarGO = progressBar.gameObject;
	}

	protected virtual void Update()
	{
		if (icons.Count < maxWorkers)
			DrawNeededIcons();
		else if (icons.Count > maxWorkers)
			RemoveUnnecessaryIcons();

		if (workersWorking > 0 && status == Status.production)
		{
			// Example: with baseWorkingTime 10 and two workers, progress grows by 0.2 per second
			// and reaches 1 after 5 seconds; currentProductionTime is not reset here.
			currentProductionTime += Time.deltaTime * workersWorking;
			progress = currentProductionTime / baseWorkingTime;
			if (progressBar != null)
				progressBar.progress = progress;
		}

		// A reorder starts only when no icon is moving; MoveIcon below sets isSwitching back to
		// false once every icon has reached its slot.
		if (!isSwitching && CheckForDisorder())
		{
			SwitchIcons();
			isSwitching = true;
		}
		MoveIcon();
	}

	protected virtual void SetStatus(Status newStatus)
	{
		status = newStatus;
	}

	public bool OnNoWorkerIconClicked(MinerIcon icon)
	{
		// The icon is marked ordered only if Baza accepted the assignment.
		if (!OrderWorker())
			return false;
		icon.status = MinerIcon.MinerIconStatus.orderedMiner;
		return true;
	}

	public void OnFilledWorkerIconClicked(MinerIcon icon)
	{
		icon.status = MinerIcon.MinerIconStatus.noMiner;
		FireWorker();
	}

	public virtual bool OrderWorker()
	{
		return baza.AssignWorkerToMine(GetComponent<Waypoint2>());
	}

	public virtual void AddWorker()
	{
		workersWorking++;
	}

	protected virtual void FireWorker()
	{
		workersWorking--;
	}

	protected void DrawNeededIcons()
	{
		while (icons.Count < maxWorkers)
		{
			GameObject icon = Instantiate(minerIcon) as GameObject;
			// Each icon gets its slot index as a suffix, e.g. the template's name followed by 0, 1
			// and so on.
			icon.name = minerIcon.name + icons.Count;
			icon.transform.parent = transform;
			icon.transform.localPosition = iconsPosition + iconsStep * icons.Count;
			icons.Add(icon);
		}
	}

	protected void RemoveUnnecessaryIcons()
	{
		while (icons.Count > maxWorkers)
		{
			// Extra icons are destroyed from the end of the row.
			Destroy(icons[icons.Count - 1]);
			icons.RemoveAt(icons.Count - 1);
		}
	}

	// занятые иконки впереди, за ними заказанные, потом пустые
	int IconRank(GameObject icon)
	{
		// A destroyed icon ranks as empty, so it sorts last.
		if (icon == null)
			return 2;
		MinerIcon.MinerIconStatus s = icon.GetComponent<MinerIcon>().status;
		if (s == MinerIcon.MinerIconStatus.miner || s == MinerIcon.MinerIconStatus.fireMiner)
			return 0;
		return s == MinerIcon.MinerIconStatus.orderedMiner ? 1 : 2;
	}

	protected bool CheckForDisorder()
	{
		for (int i = 1; i < icons.Count; i++)
			if (IconRank(icons[i]) < IconRank(icons[i - 1]))
				return true;
		return false;
	}

	protected void SwitchIcons()
	{
		List<GameObject> sorted = new List<GameObject>();
		// Sorting by rank keeps the current order within a rank. Example: ranks [2,0,1] become
		// [0,1,2].
		for (int rank = 0; rank < 3; rank++)
			foreach (GameObject icon in icons)
				if (IconRank(icon) == rank)
					sorted.Add(icon);
		icons = sorted;
	}

	// иконки едут на свои места
	protected void MoveIcon()
	{
		bool moving = false;
		// The speed moves an icon one iconsStep length in iconMoveTime, 0.25 seconds.
		float step = iconsStep.magnitude / iconMoveTime * Time.deltaTime;
		for (int i = 0; i < icons.Count; i++)
		{
			if (icons[i] == null)
				continue;
			Transform t = icons[i].transform;
			Vector3 place = iconsPosition + iconsStep * i;
			Vector3 d = place - t.localPosition;
			// An icon within one step snaps to its slot instead of overshooting it.
			if (d.magnitude > step)
			{
				t.localPosition = t.localPosition + Vector3.Normalize(d) * step;
				moving = true;
			}
			else
				t.localPosition = place;
		}
		isSwitching = moving;
	}
}
