/*
 * Runs a staged construction site that workers from the base come to build. OrderWorker requests
 * one worker; on arrival, OnWorkerArrived sends it to a random free build position, and
 * OnWorkerArrivedOnBuildingPos sets it working. Update charges one stage price each time progress
 * passes another 1/NumberBuildingStages. If the base cannot pay, the site switches to waiting,
 * which sends every worker home and resets it to empty. Update also moves workers between
 * positions after workerStayPosTime and ends construction at progress 1. workers and workersTimers
 * are kept index-aligned.
 */
using UnityEngine;
using System.Collections.Generic;

public class University : AbstractWorkerAssignableBuilding
{
    #region 'workers'
    /// <summary>
    /// Each entry is a spot for one worker; Start uses the count as maxWorkers.
    /// </summary>
    public List<Waypoint2> buildPos = new List<Waypoint2>();
    /// <summary>
    /// Free build positions. Start fills it from buildPos, assignment removes an entry, and a
    /// leaving worker returns one.
    /// </summary>
    protected List<Waypoint2> unusedPos = new List<Waypoint2>();
    protected List<Worker> workers = new List<Worker>();
    /// <summary>
    /// Seconds each worker has spent at its current position, at the same index as in workers.
    /// </summary>
    protected List<float> workersTimers = new List<float>();
    /// <summary>
    /// Workers walking from one build position to another after a rotation; waiting sends these
    /// home too.
    /// </summary>
    protected List<Worker> workersChangingPos = new List<Worker>();
    public float workerStayPosTime;
    #endregion
    #region 'building'
    public int NumberBuildingStages = 5;
    private Waypoint2 thisWP;
    public bool isBuild;
    private bool notStarted;
    public int totalOrePrice;
    public int totalGoldPrice;
    public int minOrePrice;
    public int minGoldPrice;
    public string objectName;
    /// <summary>
    /// Progress threshold for the next stage payment. It starts at one stage fraction and grows by
    /// one fraction per paid stage.
    /// </summary>
    protected float _payPercantage;
    #endregion
    #region 'managing timers'
    public float waitingBeforeGoBack = 3f;
    protected float waitingBeforeGoBackTimer = 0;
    #endregion
    #region 'visual'
    public List<Material> materials;
    /// <summary>
    /// -1 matches no material index, so the first ChangeView always sets a material.
    /// </summary>
    protected int currentSpriteNum = -1;
    public GameObject spriteObject;
    #endregion
    #region 'interface'('infoview')
    private GameObject infoPanGO;
    private float infoPanTime = 2f;
    private float infoPanTimer;
    public Transform infoPanPos;
    #endregion
    protected override void Start()
    {
        notStarted = true;
        maxWorkers = buildPos.Count;
        workersWorking = workers.Count;
        thisWP = GetComponent<Waypoint2>();
        unusedPos.AddRange(buildPos);
        currentProductionTime = 0;
        base.Start();
        // Example: 100 gold over 5 stages gives 20 per stage. 101 gives round(20.2) = 20, so the
        // stage prices need not add up to the total.
        minGoldPrice = Mathf.RoundToInt((float)totalGoldPrice / NumberBuildingStages);
        minOrePrice = Mathf.RoundToInt((float)totalOrePrice / NumberBuildingStages);
        _payPercantage = 1f / NumberBuildingStages;
        // objectName is the key into BuildingNames when the hover panel is built.
        if (transform.GetComponent<TunnelLvl22>() != null && manager.levelNumber == 22)
        {
            objectName = "Tunnel";
        }
        else if (transform.GetComponent<BuildSiteOf3dObject>() != null)
        {
            objectName = "Peskohod";
        }
    }
    protected virtual void ChangeView()
    {
        // Maps progress in 0..1 onto the material list. With 5 materials and progress 0.6:
        // round(0.6 * 4) = round(2.4) = 2.
        int num = Mathf.RoundToInt(progress * (materials.Count - 1));
        if (num != currentSpriteNum)
        {
            spriteObject.renderer.material = materials[num];
            currentSpriteNum = num;
        }
    }
    protected override void Update()
    {
        base.Update();
        // With nobody registered, the site counts as empty whatever the checks below find.
        if (workers.Count == 0)
        {
            SetStatus(Status.empty);
            workersWorking = 0;
        }
        if (status == Status.production && !isBuild)
        {
            // The rest of this block still runs this frame, but the progress < 1 test below keeps
            // a finished site from paying again.
            if (progress >= 1)
            {
                EndConstruction();
            }

            // Rotation runs only while a free position exists. A worker past workerStayPosTime is
            // re-routed from its nearest position to a random free one. Its old spot returns to
            // unusedPos only after the new pick, so it cannot be picked again. i advances only
            // when nothing is removed, because RemoveAt shifts the next worker into slot i.
            if (workerStayPosTime > 0 && workersTimers.Count > 0 && unusedPos.Count > 0)
            {
                int i = 0;
                while (i < workersTimers.Count)
                {
                    workersTimers[i] += Time.deltaTime;
                    if (workersTimers[i] > workerStayPosTime)
                    {
                        workers[i].GoBack();
                        Waypoint2 wp = GetClosestBuildPos(workers[i].transform);
                        OnWorkerArrived(workers[i], wp);
                        unusedPos.Add(wp);
                        workersChangingPos.Add(workers[i]);
                        workers.RemoveAt(i);
                        workersTimers.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            ChangeView();
            // Example with 5 stages: the thresholds are 0.2, 0.4, 0.6 and 0.8. At progress 0.21
            // one stage is paid and the threshold moves to 0.4. A frame that jumps past two
            // thresholds pays just one.
            if (progress > _payPercantage && progress < 1)
            {
                _payPercantage += 1f / NumberBuildingStages;
                int minG = minGoldPrice;
                int minO = minOrePrice;
                // Gold is tested first, so a lack of gold is reported before a lack of ore, and
                // the panel shows only the resource that failed.
                if (baza.goldValue - minG >= 0)
                {
                    if (baza.oreValue - minO >= 0)
                    {
                        baza.goldValue -= minG;
                        baza.oreValue -= minO;
                    }
                    else
                    {
                        SetStatus(Status.waiting);
                        if (!infoPanGO)
                        {
                            infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, gameObject);
                            baza.dialog.ShowMessageInfoPanel(0, minO, 0, 0, infoPanGO);
                            // Starting the timer at a small positive value lets the countdown at
                            // the end of Update remove this panel after infoPanTime.
                            infoPanTimer = Time.deltaTime;
                        }
                    }
                }
                else
                {
                    SetStatus(Status.waiting);
                    if (!infoPanGO)
                    {
                        infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, gameObject);
                        baza.dialog.ShowMessageInfoPanel(minG, 0, 0, 0, infoPanGO);
                        infoPanTimer = Time.deltaTime;
                    }
                }
            }
        }
        // While waiting, a countdown sends workers home one per frame once it expires. The next
        // stage is paid and production resumes as soon as the base holds both prices.
        if (status == Status.waiting)
        {
            waitingBeforeGoBackTimer -= Time.deltaTime;
            if (waitingBeforeGoBackTimer <= 0 && workers.Count > 0)
            {
                FireWorker();
            }
            int minG = minGoldPrice;
            int minO = minOrePrice;
            if (baza.goldValue - minG >= 0 && baza.oreValue - minO >= 0)
            {
                SetStatus(Status.production);
                baza.goldValue -= minG;
                baza.oreValue -= minO;
                _payPercantage += 1f / NumberBuildingStages;
            }
        }
        else
        {
            // Any status other than waiting resets the countdown, so each waiting spell gets the
            // full delay.
            waitingBeforeGoBackTimer = waitingBeforeGoBack;
        }
        // Only panels opened with a positive infoPanTimer are timed out here. The hover panel
        // leaves the timer at 0 and is removed by OnMouseExit.
        if (infoPanGO && (infoPanTimer > 0 && infoPanTimer < infoPanTime))
        {
            infoPanTimer += Time.deltaTime;
        }
        else if (infoPanGO && infoPanTimer >= infoPanTime)
        {
            Destroy(infoPanGO);
            infoPanTimer = 0;
        }
    }
    /// <summary>
    /// Picks the build position nearest to t in straight-line distance, or null when buildPos is
    /// empty.
    /// </summary>
    private Waypoint2 GetClosestBuildPos(Transform t)
    {
        float dist = float.MaxValue;
        float curDist = 0;
        Waypoint2 curWaypoint = null;
        foreach (Waypoint2 wp in buildPos)
        {
            curDist = Vector3.Distance(t.position, wp.transform.position);
            if (curDist < dist)
            {
                curWaypoint = wp;
                dist = curDist;
            }
        }
        return curWaypoint;
    }
    /// <summary>
    /// Routes a worker from workerPos to a random free position. With none free, the worker goes
    /// home and its ordered icon is cancelled. While notStarted is set, one stage price is taken
    /// first; if gold or ore is short, the site switches to waiting and the worker is turned back.
    /// </summary>
    public void OnWorkerArrived(Worker worker, Waypoint2 workerPos)
    {
        int n;
        if (unusedPos.Count > 1)
        {
            n = Random.Range(0, unusedPos.Count);
        }
        else
        {
            n = 0;
        }
        if (unusedPos.Count < 1)
        {
            worker.GoBack();
            CancelWorker();
            return;
        }
        if (baza.goldValue - minGoldPrice >= 0 && notStarted)
        {
            if (baza.oreValue - minOrePrice >= 0)
            {
                baza.goldValue -= minGoldPrice;
                baza.oreValue -= minOrePrice;
            }
            else
            {
                SetStatus(Status.waiting);
                worker.GoBack();
                CancelWorker();
                return;
            }
        }
        else if (notStarted)
        {
            SetStatus(Status.waiting);
            worker.GoBack();
            CancelWorker();
            return;
        }
        Waypoint2 newWP = unusedPos[n];
        unusedPos.RemoveAt(n);
        worker.target = newWP.GetComponent<Waypoint2>();
        worker.status = Worker.WorkerStatus.GoingToRepairPosition;
        Waypoint2 wp = newWP.GetComponent<Waypoint2>();
        if (wp == null)
        {
            Debug.LogError("Cannot get Waypoint2 component from broken domik position waypoint by \"" + gameObject.name + "\"");
        }
        worker.way = CommonActs.makeWay(workerPos, wp);
    }
    /// <summary>
    /// Arrival at the building's own waypoint, used as the start of the route.
    /// </summary>
    public void OnWorkerArrived(Worker worker)
    {
        OnWorkerArrived(worker, thisWP);
    }
    /// <summary>
    /// A finished, empty site sends arrivals home. Otherwise the worker faces the sprite with its x
    /// rotation zeroed and is registered with a zero timer. The first worker switches the site to
    /// production, an ordered icon becomes a miner, and the worker leaves the changing-position
    /// list.
    /// </summary>
    public virtual void OnWorkerArrivedOnBuildingPos(Worker worker)
    {
        if (status == Status.empty && isBuild)
        {
            worker.GoBack();
        }
        else
        {
            worker.transform.LookAt(spriteObject.transform.position);
            worker.transform.eulerAngles = new Vector3(0, worker.transform.eulerAngles.y, worker.transform.eulerAngles.z);
            worker.SetStatus(Worker.WorkerStatus.Repairing);
            workers.Add(worker);
            workersTimers.Add(0);
            if (workersWorking == 0)
            {
                SetStatus(Status.production);
            }
            workersWorking++;
            AddWorker();
            if (workersChangingPos.Count > 0)
            {
                for (int i = 0; i < workersChangingPos.Count; i++)
                {
                    if (workersChangingPos[i] == worker)
                    {
                        workersChangingPos.Remove(worker);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Releases the worker at index 0 and returns its target position to unusedPos.
    /// </summary>
    protected override void FireWorker()
    {
        if (workersWorking > 0)
        {
            workersWorking--;
        }
        if (workers.Count == 0)
        {
            SetStatus(Status.empty);
        }
        unusedPos.Add(workers[0].target);
        workers[0].GoBack();
        workersTimers.RemoveAt(0);
        workers.RemoveAt(0);
    }
    // level end: the workers go home by themselves
    private void StopProcessImmediately()
    {
        // Only the worker lists are emptied; workersWorking, unusedPos and the icons keep their
        // values.
        workers.Clear();
        workersTimers.Clear();
    }
    /// <summary>
    /// Sends every current worker home, marks the site built and shows the final material. It then
    /// removes the worker icons, puts the progress bar and its children on layer 8, and leaves the
    /// site empty.
    /// </summary>
    protected virtual void EndConstruction()
    {
        foreach (Worker w in workers)
        {
            w.GoBack();
            workersWorking--;
        }
        isBuild = true;
        ISBuild();
        foreach (GameObject icon in icons)
        {
            Destroy(icon);
        }
        CommonActs.SetLayerRecursively(progressBarGO, 8);
        SetStatus(Status.empty);
    }
    /// <summary>
    /// A built site shows the last material and gets maxWorkers 0; an unbuilt one shows the first.
    /// An empty material list changes nothing.
    /// </summary>
    private void ISBuild()
    {
        if (materials.Count > 0)
        {
            if (isBuild)
            {
                maxWorkers = 0;
                spriteObject.renderer.material = materials[materials.Count - 1];
            }
            else
            {
                spriteObject.renderer.material = materials[0];
            }
        }
    }
    /// <summary>
    /// Turns the first icon with orderedMiner status into miner, or logs an error when there is
    /// none.
    /// </summary>
    public override void AddWorker()
    {
        foreach (GameObject possibleMiner in icons)
        {
            MinerIcon mi = possibleMiner.GetComponent<MinerIcon>();
            if (mi.status == MinerIcon.MinerIconStatus.orderedMiner)
            {
                mi.status = MinerIcon.MinerIconStatus.miner;
                return;
            }
        }
        Debug.LogError("icon 'OrderedMiner' not found");
    }
    /// <summary>
    /// Turns the first orderedMiner icon back to noMiner, or logs an error when there is none.
    /// </summary>
    private void CancelWorker()
    {
        foreach (GameObject possibleMiner in icons)
        {
            MinerIcon mi = possibleMiner.GetComponent<MinerIcon>();
            if (mi.status == MinerIcon.MinerIconStatus.orderedMiner)
            {
                mi.status = MinerIcon.MinerIconStatus.noMiner;
                return;
            }
        }
        Debug.LogError("icon 'OrderedMiner' not found");
    }
    /// <summary>
    /// Builds a way from the base to this site. When ShowWay returns true, the preview trace is
    /// destroyed and one worker is requested. The first request passes the stage price and clears
    /// notStarted only on success; later requests pass zero prices. Otherwise the trace is shown
    /// and false is returned.
    /// </summary>
    public override bool OrderWorker()
    {
        Waypoint2 bazaWP = baza.GetComponent<Waypoint2>();
        List<Waypoint2> way = CommonActs.makeWay(bazaWP, thisWP);
        WayShowingSystem wayShowingSystem = transform.parent.GetComponent<WayShowingSystem>();
        TraceRenderer outTr;
        if (wayShowingSystem.ShowWay(way, WayShowingSystem.WayType.simple, out outTr))
        {
            outTr.Destroy();
            if (notStarted)
            {
                if (baza.AssignWorkersToRepair(GetComponent<Waypoint2>(), 1, minOrePrice, minGoldPrice))
                {
                    notStarted = false;
                    return true;
                }
                return false;
            }
            else
            {
                return baza.AssignWorkersToRepair(GetComponent<Waypoint2>(), 1, 0, 0);
            }
        }
        outTr.Show(true);
        return false;
    }
    /// <summary>
    /// Waiting sends every worker home, frees their positions and resets all icons. It then clears
    /// the lists and sets notStarted so the next arrival pays again. Finally it recurses once into
    /// empty, which matches neither branch and stops.
    /// </summary>
    protected override void SetStatus(Status newStatus)
    {
        base.SetStatus(newStatus);
        if (status == Status.waiting)
        {
            for (int i = 0; i < workers.Count; i++)
            {
                workersWorking--;
                unusedPos.Add(workers[i].target);
                workers[i].GoBack();
                icons[i].GetComponent<MinerIcon>().status = MinerIcon.MinerIconStatus.noMiner;               
            }
            for (int i = 0; i < workersChangingPos.Count; i++)
            {
                workersChangingPos[i].GoBack();
                workersWorking--;
            }
            foreach (GameObject icon in icons)
            {
                MinerIcon mi = icon.GetComponent<MinerIcon>();
                if (mi != null)
                {
                    mi.status = MinerIcon.MinerIconStatus.noMiner;
                }
            }
            workersChangingPos.Clear();
            workersTimers.Clear();
            workers.Clear();
            notStarted = true;
            SetStatus(Status.empty);
        }
        else if (status == Status.production)
        {
            foreach (Worker w in workers)
            {
                w.SetStatus(Worker.WorkerStatus.Repairing);
            }
        }
    }
    /// <summary>
    /// Shows the total and per-stage prices for a priced, unbuilt site, but only while no panel is
    /// already open.
    /// </summary>
    private void OnMouseEnter()
    {
        if (totalOrePrice != 0 || totalGoldPrice != 0)
        {
            if (!isBuild && infoPanGO == null && infoPanPos != null)
            {
                infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, gameObject);
                if (infoPanGO)
                {
                    InfoPan ip = infoPanGO.GetComponent<InfoPan>();
                    Baza b = manager.BazaGO.GetComponent<Baza>();
                    if (ip != null)
                    {
                        ip.gold = totalGoldPrice;
                        ip.goldPlus = false;
                        ip.ore = totalOrePrice;
                        ip.orePlus = false;
                        ip.panelHasMinimum = true;
                        ip.minGold = minGoldPrice;
                        ip.minOre = minOrePrice;
                        ip.Init(System.Convert.ToString(b.dialog.BuildingNames[objectName]), b);
                    }
                    else
                    {
                        Destroy(infoPanGO);
                        Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
                    }
                }
            }
        }
    }
    private void OnMouseExit()
    {
        if (infoPanGO != null)
        {
            Destroy(infoPanGO);
        }
    }
}
