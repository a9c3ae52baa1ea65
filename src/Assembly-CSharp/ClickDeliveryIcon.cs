using UnityEngine;
using System.Collections.Generic;

public class ClickDeliveryIcon : MonoBehaviour
{
    public float maxScale = 1.28f;
    public Transform infoPanPos;
    public GameObject infoPanGO;
	private TraceRenderer traceRenderer;
	private WayShowingSystem wss;
    private LevelManager manager;
    private DeliveriesManager deliveriesManager;
    private House house;
    private bool isMouseOver = false;
    private float maxSize;
    private float infoPanTimer = 0f;

    private float infoPanTime = 2f;

    private float growStepPerSec;
    private float origSize;

    public float pulseCycleTime = 4f;
    private bool isGrowing = true;

    public float pathDeliveryWidthStart = 15;
    public float pathDeliveryWidthEnd = 15;
    public Material pathDeliveryMat;
    private bool pathDeliveryRendered = false;
    private GameObject pathDeliveryGO;

    private Market market;
    private bool prevFrameIsClickDeliveryStarted;
    private bool wayFromMarketBlocked;
    private List<Waypoint2> wayFromMarket;
    public Material muddyMat;
    public Material shinyMat;
    private bool wayToBlockedHouseShowed;
    void Start()
    {
        manager = CommonActs.GetManager(this);

        // The market is looked up only in play mode.
        if (Application.isPlaying)
        {
            GetMaket();
        }

        deliveriesManager = GetDeliveriesManager();
        house = GetHouse();
        wss = house.transform.parent.GetComponent<WayShowingSystem>();

        if (wss == null)
        {
	        Debug.LogError(" house delivery once, cant find wss");
        } 

		// With no enabled DeliveriesManager the icon starts on layer 8 and so cannot be ordered.
		if (deliveriesManager == null || !deliveriesManager.enabled)
        {
            gameObject.layer = 8;
        }

        // These read the scale before animateIcon or MaxIcon ever change it, so origSize is the
        // resting size.
        maxSize = transform.localScale.x * maxScale;
        // Half the scale range spread over two cycle lengths. For example, scale 1 and maxScale
        // 1.28 give (1.28 - 1) / 4 / 2 = 0.035 per second, so growing from 1 to 1.28 takes 8
        // seconds.
        growStepPerSec = (maxSize - transform.localScale.x) / pulseCycleTime / 2;
        origSize = transform.localScale.x;

        if (deliveriesManager != null)
        {
            prevFrameIsClickDeliveryStarted = deliveriesManager.IsClickDeliveryStarted;
        }
		
    }

    void Update()
    {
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

        if (deliveriesManager == null)
        {
            deliveriesManager = GetDeliveriesManager();
        }

        if (house == null)
        {
            house = GetHouse();
        }

        // Hovering orders a click delivery once while the market has none started.
        // wayToBlockedHouseShowed stops a new order every frame until the mouse leaves.
        if (isMouseOver && market != null && !market.IsClickDeliveryStarted &&
            gameObject.layer == 0 && !wayToBlockedHouseShowed)
        {
            deliveriesManager.OrderClickDelivery();
            wayToBlockedHouseShowed = true;
        }

        if (!isMouseOver)
        {
            wayToBlockedHouseShowed = false;
        }

        if (deliveriesManager != null &&
            house.status == House.HouseStates.simple)
        {
            if (deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.haveNeedOnce)
            {
                if (deliveriesManager.IsClickDeliveryStarted || (market != null && market.showNegativeInfoPan))
                {
                    // The market-to-house way is rebuilt only when a click delivery has just
                    // started or no way exists yet. prevFrameIsClickDeliveryStarted is cleared
                    // only once the delivery is no longer started.
                    if (!prevFrameIsClickDeliveryStarted || wayFromMarket == null)
                    {
                        prevFrameIsClickDeliveryStarted = true;
                        Baza baza = manager.BazaGO.GetComponent<Baza>();
                        Waypoint2 houseWP = house.GetComponent<Waypoint2>();
                        if (baza != null && baza.marketWP != null && houseWP != null)
                        {
                            wayFromMarket = CommonActs.makeWay(baza.marketWP, houseWP);
                        }
                    }

                    wayFromMarketBlocked = false;
                    //check, can way from market to house be created
                    if (wayFromMarket != null && wayFromMarket.Count > 0)
                    {
                        // Any blocked, impassable or dirt waypoint marks the whole way blocked. A
                        // null or empty way counts as open.
                        foreach (Waypoint2 wp in wayFromMarket)
                        {
                            if (wp.isBlock || wp.isImpassable || wp.isDirt)
                            {
                                wayFromMarketBlocked = true;
                                break;
                            }
                        }
                    }

                    if (manager.curMode == LevelManager.GameMode.def)
                    {
                        renderer.material = shinyMat;
                        // Layer 0 is what OrderOnMouseUp and the hover order require. Every other
                        // branch sets layer 8.
                        gameObject.layer = 0;
                        if (!wayFromMarketBlocked)
                        {
                            if (isMouseOver)
                            {
                                MaxIcon();
                            }
                            else
                            {
                                animateIcon();
                            }
                        }

                        else
                        {
                            restoreIcon();
                            renderer.material = muddyMat;
                        }
                    }
					// In way-select mode the icon is put on layer 8 and reset to its resting size.
					if (manager.curMode == LevelManager.GameMode.waySelect)
					{
						gameObject.layer = 8;
						restoreIcon();
					
                    }
                }
                else
                {
                    gameObject.layer = 8;
                    restoreIcon();
                    if (!deliveriesManager.IsClickDeliveryStarted)
                    {
                        prevFrameIsClickDeliveryStarted = false;
                    }
                }
            }
            else
            {
                gameObject.layer = 8;
                restoreIcon();
                if (!deliveriesManager.IsClickDeliveryStarted)
                {
                    prevFrameIsClickDeliveryStarted = false;
                }
            }
        }
        else
        {
            gameObject.layer = 8;
            restoreIcon();
        }

        // Leaving default mode while the hover way is shown runs the same cleanup as the mouse
        // leaving.
        if (manager.curMode != LevelManager.GameMode.def && pathDeliveryRendered)
        {
            OnMouseExit();
        }
    }

    private void GetMaket()
    {
        Baza baza = manager.BazaGO.GetComponent<Baza>();
        if (baza != null && baza.marketWP != null)
        {
            market = baza.marketWP.GetComponent<Market>();
        }
    }

    private DeliveriesManager GetDeliveriesManager()
    {
        if (house != null)
        {
            return house.GetComponent<DeliveriesManager>();
        }

        DeliveriesManager deliveriesManager = null;

        // Walks up the parents and stops at the first DeliveriesManager, or returns null at the
        // root. Once house is known, only the house object is searched.
        for (Transform t = transform.parent; deliveriesManager == null && t != null; deliveriesManager = t.GetComponent<DeliveriesManager>(), t = t.transform.parent)
        {
        }

        return deliveriesManager;
    }

    private House GetHouse()
    {
        if (deliveriesManager != null)
        {
            return deliveriesManager.GetComponent<House>();
        }

        House house = null;

        for (Transform t = transform.parent; house == null && t != null; house = t.GetComponent<House>(), t = t.transform.parent)
        {
        }

        return house;
    }

    private void animateIcon()
    {
        Vector3 scale = transform.localScale;
        if (isGrowing)
        {
            // Both x and y come from scale.x, so the icon stays square, and z is forced to 1.
            transform.localScale = new Vector3(scale.x + growStepPerSec * Time.deltaTime, scale.x + growStepPerSec * Time.deltaTime, 1);
        }
        else
        {
            transform.localScale = new Vector3(scale.x - growStepPerSec * Time.deltaTime, scale.x - growStepPerSec * Time.deltaTime, 1);
        }

        float maxSize = origSize * maxScale;
        // The checks use the scale from before this frame's step, so the size can pass either
        // bound by one step before the direction flips.
        if (isGrowing && scale.x >= maxSize)
        {
            isGrowing = false;
        }

        maxSize = origSize;
        if (!isGrowing && scale.x <= maxSize)
        {
            isGrowing = true;
        }
    }

    private void restoreIcon()
    {
        transform.localScale = new Vector3(origSize, origSize, 1);
    }

    private void MaxIcon()
    {
        transform.localScale = new Vector3(origSize * maxScale, origSize * maxScale, 1);
    }

    public void OrderOnMouseUp()
    {
        if (deliveriesManager == null)
        {
            deliveriesManager = GetDeliveriesManager();
        }

        if (isMouseOver && gameObject.layer == 0)
        {
            deliveriesManager.OrderClickDelivery();
        }
    }

    private void OnMouseEnter()
    {
        isMouseOver = true;
        
		house.gameObject.SendMessage("OnMouseEnter");
		Baza baza = manager.BazaGO.GetComponent<Baza>();
		
        // pathDeliveryRendered keeps the way from being rebuilt on repeated enters. It is cleared
        // in OnMouseExit.
        if (!pathDeliveryRendered)
        {
			Waypoint2 marketWP = baza.marketWP;
			Waypoint2 houseWP = house.GetComponent<Waypoint2>();
			List<Waypoint2> wayFromWarehouse2 = CommonActs.makeWay(marketWP, houseWP);
			// ShowWay assigns traceRenderer here. OnMouseDown and OnMouseExit call Stop on it, so
			// they depend on this having run first.
			wss.ShowWay(wayFromWarehouse2, WayShowingSystem.WayType.simple, out traceRenderer);
			traceRenderer.Show(false);
			pathDeliveryRendered = true;
        }
        if (infoPanGO == null && infoPanPos != null)
        {
            infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, gameObject);
            // The panel is parented to the house, so it follows the house rather than this icon.
            infoPanGO.transform.parent = house.transform;
            InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
            if (infoPan != null)
            {
                infoPan.gold = manager.defaultDeliveryOnceRate;
                infoPan.goldPlus = true;
                infoPan.couriers = 1;
                infoPan.negative = false;
                infoPan.Init(System.Convert.ToString(baza.dialog.BuildingNames["Food_delivery"]), baza);
            }
            else
            {
                Destroy(infoPanGO);
                Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
            }
        }
    }

    void OnMouseDown()
    {
		traceRenderer.Stop();
        Baza baza = manager.BazaGO.GetComponent<Baza>();

        List<GameObject> couriersList = baza.GetFreeCouriersGOList();

        // An order can go ahead if there is either a free courier object or a positive
        // couriersAvailable count.
        if (couriersList.Count > 0 || baza.couriersAvailable > 0)
        {
            restoreIcon();
            if (infoPanGO != null)
            {
                Destroy(infoPanGO);
            }
            if (wayFromMarketBlocked)
            {
                infoPanGO = CommonActs.InstantiateInfoPan(transform, house.gameObject);
                baza.dialog.ShowMessageInfoPanel(0, 0, 0, 0, infoPanGO);
                // A nonzero start makes Update count this panel down and destroy it after
                // infoPanTime. A timer of 0 means the panel is not timed.
                infoPanTimer = Time.deltaTime;
            }

        }

        else
        {
            if (infoPanGO)
            {
                Destroy(infoPanGO);
            }
            infoPanGO = CommonActs.InstantiateInfoPan(transform, house.gameObject);
            baza.dialog.ShowMessageInfoPanel(0, 0, 0, 1, infoPanGO);
            infoPanTimer = Time.deltaTime;
        }
    }

    void OnMouseExit()
    {
        house.gameObject.SendMessage("OnMouseExit");
        isMouseOver = false;
        gameObject.layer = 8;
        pathDeliveryRendered = false;
		traceRenderer.Stop();


        if (infoPanGO != null)
        {
            InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
            // A non-negative hover panel goes away on exit. A negative message panel stays until
            // its timer reaches infoPanTime.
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
