/*
 * Drives the clean icon on a block or dirt tile, whose parent carries the Block or Dirt, the
 * Waypoint2 and the DefHighlight that Start caches. Each frame Update compares the clean price
 * with Baza's gold, ore and workers to pick the icon's look. It shows the icon while the waypoint
 * is block, dirt or impassable, and once cleaning is ordered it keeps the icon up with an OK mark
 * or a progress bar. Clicks go to the parent Block or Dirt and then try to send a worker; a
 * shortage opens a timed panel listing what is missing. Hovering shows the price panel.
 */
using UnityEngine;

public class CleanBlockIcon : AbstractHouseIcon
{
    private DefHighlight highlight;
    private Block block;
    private Dirt dirt;
    private Waypoint2 blockWP;
    public Transform infoPanPos;

    private GameObject infoPanGO;
    private float infoPanTimer = 0f;
    private float infoPanTime = 2f;


    void Start()
    {
        manager = CommonActs.GetManager(this);
        // Either Block or Dirt is expected on the parent; the rest of the class treats a null
        // block as dirt.
        block = transform.parent.GetComponent<Block>();
        dirt = transform.parent.GetComponent<Dirt>();
        blockWP = transform.parent.GetComponent<Waypoint2>();
        highlight = transform.parent.GetComponent<DefHighlight>();
        maxSize = transform.localScale.x * maxScale;
        growStep = (maxSize - transform.localScale.x) / pulseCycleTime / 2;
        origSize = transform.localScale.x;
        okIcon.layer = 8;
        defaultMat = renderer.material;
    }

    void Update()
    {
        // Set early so an ordered icon shows its OK state; the ordered-cleaning step further down
        // may then override both layers based on the waypoint status.
        if (IsOrderedCleaning())
        {
            okIcon.layer = 0;
        }

        if (highlight.IsSelected)
        {
            // Hole cleaning needs gold, ore and one worker, while block cleaning below needs only
            // gold and one worker; with holeCleanCost 10 and 8 gold, the icon is short whatever
            // the ore.
            if (dirt != null && !IsOrderedCleaning())
            {
                Baza baza = manager.BazaGO.GetComponent<Baza>();
                if (manager.holeCleanCost > baza.goldValue || manager.holeCleanOreCost > baza.oreValue ||
                    (baza.workersAvailable + baza.GetFreeWorkersGOList().Count) < 1)
                {
                    isEnoughResources = false;
                }
                else
                {
                    isEnoughResources = true;
                }
            }

            else if (block != null && !IsOrderedCleaning())
            {
                Baza baza = manager.BazaGO.GetComponent<Baza>();
                if (manager.blockCleanCost > baza.goldValue ||
                    (baza.workersAvailable + baza.GetFreeWorkersGOList().Count) < 1)
                {
                    isEnoughResources = false;
                }
                else
                {
                    isEnoughResources = true;
                }
            }

            // The icon is shown only while the waypoint still counts as block, dirt or impassable.
            if (blockWP.isBlock || blockWP.isDirt || blockWP.isImpassable)
            {
                IconOn();
                if (!IsOrderedCleaning())
                {
                    AnimateIcon();
                }
            }
            else
            {
                IconOff();
            }
        }
        else
        {
            // Deselecting hides the icon here, but the ordered-cleaning step below runs later in
            // the same frame and turns it back on, so ordered work stays visible.
            IconOff();
            progressBar.layer = 8;
        }

        if (IsOrderedCleaning())
        {
            if (blockWP.isBlock || blockWP.isDirt || blockWP.isImpassable)
            {
                IconOn();
                RestoreIcon();
                // Until the waypoint reaches the cleaning status, the OK icon shows and the bar
                // sits on layer 8; during cleaning they swap, and _Progress takes the Block or
                // Dirt progress.
                if (blockWP.status != Waypoint2.WPStatuses.cleaning)
                {
                    okIcon.layer = 0;
                    progressBar.layer = 8;
                }
                else
                {
                    okIcon.layer = 8;
                    progressBar.layer = 0;
                    progressBar.renderer.material.SetFloat("_Progress", GetCleaningProgress());
                }
            }
        }

        // if there isn't a cost, but only info pan, then destroy it by timeout
        if (infoPanGO && infoPanTimer > 0.0f && infoPanTimer < infoPanTime)
        {
            infoPanTimer += Time.deltaTime;
        }
        else if (infoPanGO && infoPanTimer >= infoPanTime)
        {
            Destroy(infoPanGO);
            infoPanTimer = 0.0f;
        }
    }

    /// <summary>
    /// Replaces the base version: puts the icon on layer 0 and starts the checkWay coroutine by
    /// name, at most once thanks to the started flag.
    /// </summary>
    protected override void IconOn()
    {
        gameObject.layer = 0;
        if (!started)
        {
            started = true;
            StartCoroutine("checkWay");
        }
    }

    void OnMouseUp()
    {
        // Forwarding makes a click on the icon act as a click on the parent Block or Dirt.
        if (block != null)
        {
            block.SendMessage("OnMouseUp");
        }
        else
        {
            dirt.SendMessage("OnMouseUp");
        }
    }

    void OnMouseDown()
    {
        if (block != null)
        {
            block.SendMessage("OnMouseDown");
        }
        else
        {
            dirt.SendMessage("OnMouseDown");
        }

        // Falls back to a Waypoint2 on this object if none was found on the parent.
        if (blockWP == null)
        {
            blockWP = GetComponent<Waypoint2>();
        }

        Baza baza = manager.BazaGO.GetComponent<Baza>();

        if (block != null)
        {
            BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click);
            if (!block.orderedCleaning)
            {
                // Needs the gold and at least one worker, counting both workersAvailable and the
                // free-worker list; the flag is set only if Baza actually sends a worker.
                if (baza.goldValue >= manager.blockCleanCost && (baza.workersAvailable + baza.GetFreeWorkersGOList().Count) > 0)
                {
                    if (baza.SendWorker(blockWP))
                    {
                        block.orderedCleaning = true;
                    }
                }
                else
                {
                    if (infoPanGO)
                    {
                        Destroy(infoPanGO);
                    }
                    // Index 0 is gold, 1 ore, 2 workers and 3 always 0; a block never fills ore,
                    // and a worker shortage is reported as 1, so no gold and no workers gives
                    // blockCleanCost, 0, 1, 0.
                    int[] costArray = new int[4];
                    infoPanGO = CommonActs.InstantiateInfoPan(transform, blockWP.gameObject);
                    if (manager.blockCleanCost > baza.goldValue)
                    {
                        costArray[0] = manager.blockCleanCost;
                    }
                    if ((baza.workersAvailable + baza.GetFreeWorkersGOList().Count) < 1)
                    {
                        costArray[2] = 1;//1 worker
                    }
                    baza.dialog.ShowMessageInfoPanel(costArray[0], costArray[1], costArray[2], costArray[3], infoPanGO);
                    // A positive timer makes Update count it and destroy the panel after
                    // infoPanTime.
                    infoPanTimer = Time.deltaTime;
                }
            }
        }
        else if (dirt != null && !dirt.orderedCleaning)
        {
            // Unlike a block, dirt also needs holeCleanOreCost ore before a worker is sent.
            if (baza.goldValue >= manager.holeCleanCost && baza.oreValue >= manager.holeCleanOreCost && (baza.workersAvailable + baza.GetFreeWorkersGOList().Count) > 0)
            {
                if (baza.SendWorker(blockWP))
                {
                    dirt.orderedCleaning = true;
                }
            }
            else
            {
                if (infoPanGO)
                {
                    Destroy(infoPanGO);
                }
                int[] costArray = new int[4];
                infoPanGO = CommonActs.InstantiateInfoPan(transform, blockWP.gameObject);
                if (manager.holeCleanCost > baza.goldValue)
                {
                    costArray[0] = manager.holeCleanCost;
                }
                if (manager.holeCleanOreCost > baza.oreValue)
                {
                    costArray[1] = manager.holeCleanOreCost;
                }
                if ((baza.workersAvailable + baza.GetFreeWorkersGOList().Count) < 1)
                {
                    costArray[2] = 1;//1 worker
                }
                baza.dialog.ShowMessageInfoPanel(costArray[0], costArray[1], costArray[2], costArray[3], infoPanGO);
                infoPanTimer = Time.deltaTime;
            }
        }
    }

    void OnMouseEnter()
    {
        // Opens only in def mode, with no order placed, no panel already open and a panel position
        // set.
        if (manager.curMode == LevelManager.GameMode.def && !IsOrderedCleaning() && infoPanGO == null && infoPanPos != null)
        {
            infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, blockWP.gameObject);
            InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
            Baza baza = manager.BazaGO.GetComponent<Baza>();
            if (dirt != null && infoPan != null)
            {
                infoPan.gold = manager.holeCleanCost;
                infoPan.goldPlus = false;
                infoPan.ore = manager.holeCleanOreCost;
                infoPan.orePlus = false;
                infoPan.workers = 1;
                // Parents named garbage or garbage2 get the Garbage title; any other dirt gets the
                // Hole title.
                if (gameObject.transform.parent.gameObject.name == "garbage" || gameObject.transform.parent.gameObject.name == "garbage2")
                {
                    infoPan.Init(System.Convert.ToString(baza.dialog.BuildingNames["Garbage"]), baza);
                }
                else
                {
                    infoPan.Init(System.Convert.ToString(baza.dialog.BuildingNames["Hole"]), baza);
                }
            }
            else if (block != null && infoPan != null)
            {
                infoPan.gold = manager.blockCleanCost;
                infoPan.goldPlus = false;
                // Stones list blockOreProfit with orePlus set, so ore appears as a gain rather
                // than a cost.
                infoPan.ore = manager.blockOreProfit;
                infoPan.orePlus = true;
                infoPan.workers = 1;
                infoPan.Init(System.Convert.ToString(baza.dialog.BuildingNames["Stones"]), baza);
            }
            else
            {
                Destroy(infoPanGO);
                Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
            }
        }
    }

    void OnMouseExit()
    {
        if (infoPanGO != null)
        {
            InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
            // Price panels close on exit; negative shortage panels wait for their timer.
            if (!infoPan.negative)
            {
                Destroy(infoPanGO);
            }
            else if (infoPanTimer >= infoPanTime)
            {
                Destroy(infoPanGO);
                infoPanTimer = 0f;
            }
        }
    }

    private bool IsOrderedCleaning()
    {
        // Block takes precedence; otherwise the Dirt flag decides, and an unordered state returns
        // false.
        if (block != null)
        {
            return block.orderedCleaning;
        }
        else
        {
            if (dirt.orderedCleaning)
            {
                return dirt.orderedCleaning;
            }
        }
        return false;
    }

    private float GetCleaningProgress()
    {
        if (block != null)
        {
            return block.GetCleaningProgress();
        }
        else if (dirt != null)
        {
            return dirt.GetCleaningProgress();
        }
        // Returns 0 when neither Block nor Dirt exists.
        return 0.0f;
    }
}
