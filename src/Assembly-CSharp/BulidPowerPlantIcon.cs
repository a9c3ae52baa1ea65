/*
 * Drives the build icon over an unbuilt power plant. It finds the PowerPlant in its parent chain.
 * Each frame it uses the plant's selection state, status and construction flags to decide whether
 * to show, pulse or freeze the icon and whether to show the progress bar. A click asks Baza to
 * take the level manager's worker and resource prices for construction; if that fails, a panel
 * lists only the missing resources and Update removes it after infoPanTime seconds. Start must run
 * first because Update relies on manager, pp and highlight.
 */
using UnityEngine;

public class BulidPowerPlantIcon : AbstractHouseIcon
{
    private PowerPlant pp;
    private DefHighlight highlight;
    public Material buildMat;
    public Material buildDarkMat;
    private GameObject infoPanGO;
    public Transform infoPanPos;
    /// <summary>
    /// Zero means no timed panel; a positive value counts the seconds since a shortage panel
    /// opened, and reaching infoPanTime (2 s) destroys it.
    /// </summary>
    private float infoPanTimer = 0f;
    private float infoPanTime = 2f;

    // Use this for initialization
    void Start()
    {
        manager = CommonActs.GetManager(this);
        pp = GetPowerPlant();
        highlight = pp.GetComponent<DefHighlight>();
        maxSize = transform.localScale.x * maxScale;
        // With localScale.x 1, maxScale 1.2 and pulseCycleTime 1, maxSize is 1.2 and growStep is
        // (1.2 − 1) / 1 / 2 = 0.1.
        growStep = (maxSize - transform.localScale.x) / pulseCycleTime / 2;
        origSize = transform.localScale.x;
        okIcon.layer = 8;
        defaultMat = renderer.material;
    }

    private PowerPlant GetPowerPlant()
    {
        PowerPlant pp = null;
        // Walks from this transform up through its parents and stops at the first PowerPlant
        // found; yields null if no ancestor has one.
        for (Transform t = transform; pp == null && t != null; t = t.parent)
        {
            pp = t.GetComponent<PowerPlant>();
        }
        return pp;
    }

    void Update()
    {
        if (highlight.IsSelected)
        {
            if (pp.status == PowerPlant.PowerPlantStatuses.unbuilt)
            {
                // A selected unbuilt plant uses the build materials as the icon's normal and dark
                // looks.
                defaultMat = this.buildMat;
                inaccessibleMat = this.buildDarkMat;
                // Resources are rechecked only before construction is ordered; after that,
                // isEnoughResources keeps its last value.
                if (!pp.isConstructing && !pp.orderedConstruction)
                {
                    Baza baza = manager.BazaGO.GetComponent<Baza>();
                    // Workers count both workersAvailable and the free-worker list: with 3
                    // required, 1 available and 1 free, 3 > 2, so the icon is marked short.
                    if (manager.powerPlantBuildGoldPrice > baza.goldValue || manager.powerPlantBuildOrePrice > baza.oreValue || manager.powerPlantBuildWorkers > (baza.workersAvailable + baza.GetFreeWorkersGOList().Count))
                    {
                        isEnoughResources = false;
                    }
                    else
                    {
                        isEnoughResources = true;
                    }
                }
                IconOn();
                // Pulsing stops once construction is ordered.
                if (!pp.orderedConstruction)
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
            // A deselected plant still shows the icon while an order is pending or running, forced
            // to the enough-resources look.
            if (pp.orderedConstruction)
            {
                isEnoughResources = true;
                IconOn();
                RestoreIcon();
                // Before work starts, the OK icon is on layer 0 and the bar on 8; once
                // constructing they swap, and the bar's _Progress follows the plant's construction
                // progress.
                if (!pp.isConstructing)
                {
                    okIcon.layer = 0;
                    progressBar.layer = 8;
                }
                else
                {
                    okIcon.layer = 8;
                    progressBar.layer = 0;
                    progressBar.renderer.material.SetFloat("_Progress", pp.GetConstructionProgress());
                }
            }
            else
            {
                IconOff();
                progressBar.layer = 8;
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

    void OnMouseDown()
    {
        Baza baza = manager.BazaGO.GetComponent<Baza>();
        Waypoint2 thisWP = pp.GetComponent<Waypoint2>();

        // Any open panel, hover or shortage, is removed first so at most one stays open.
        if (infoPanGO)
        {
            Destroy(infoPanGO);
        }

        if (!pp.orderedConstruction)
        {
            BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click);

            // Baza decides whether the order goes ahead; only on success is the plant flagged and
            // aimed at the ready status.
            if (baza.AssignWorkersToRepair(thisWP, manager.powerPlantBuildWorkers, manager.powerPlantBuildOrePrice, manager.powerPlantBuildGoldPrice))
            {
                pp.orderedConstruction = true;
                pp.targetStatus = PowerPlant.PowerPlantStatuses.ready;
            }
            else
            {
                BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click);
                if (infoPanGO)
                {
                    Destroy(infoPanGO);
                }
                // Slots are gold, ore, workers and a fourth always left 0; only short resources
                // get their full price, so enough gold but too little ore gives 0, orePrice, 0, 0.
                int[] costArray = new int[4];
                infoPanGO = CommonActs.InstantiateInfoPan(transform, pp.gameObject);
                if (manager.powerPlantBuildGoldPrice > baza.goldValue)
                {
                    costArray[0] = manager.powerPlantBuildGoldPrice;
                }
                if (manager.powerPlantBuildOrePrice > baza.oreValue)
                {
                    costArray[1] = manager.powerPlantBuildOrePrice;
                }
                if (manager.powerPlantBuildWorkers > (baza.workersAvailable + baza.GetFreeWorkersGOList().Count))
                {
                    costArray[2] = manager.powerPlantBuildWorkers;
                }
                baza.dialog.ShowMessageInfoPanel(costArray[0], costArray[1], costArray[2], costArray[3], infoPanGO);
                // Starting at one frame's delta makes the timer positive, so Update begins
                // counting it toward infoPanTime.
                infoPanTimer = Time.deltaTime;
            }
        }
    }

    void OnMouseOver()
    {
        // OnMouseOver runs every frame while hovered; the infoPanGO == null check opens the panel
        // only once.
        if (manager.curMode == LevelManager.GameMode.def && !pp.orderedConstruction && infoPanGO == null && infoPanPos != null)
        {
            infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, pp.gameObject);
            if (infoPanGO)
            {
                InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
                Baza baza = manager.BazaGO.GetComponent<Baza>();
                if (infoPan != null)
                {
                    infoPan.gold = manager.powerPlantBuildGoldPrice;
                    infoPan.goldPlus = false;
                    infoPan.ore = manager.powerPlantBuildOrePrice;
                    infoPan.orePlus = false;
                    infoPan.workers = manager.powerPlantBuildWorkers;
                    infoPan.negative = false;
                    infoPan.Init(System.Convert.ToString(baza.dialog.BuildingNames["Power_plant"]), baza);
                }
                else
                {
                    Destroy(infoPanGO);
                    Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
                }
            }
        }
    }

    void OnMouseExit()
    {
        if (infoPanGO != null)
        {
            InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
            // Price panels close as soon as the pointer leaves; negative ones stay until their
            // timer has run out.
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

}
