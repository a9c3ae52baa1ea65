/*
 * Runs the delivery tutorial. The delivery button starts on another layer with its click and
 * attention scripts disabled. It is moved back and enabled once house1 is in the simple state, a
 * set time has passed since level load and no dialog plays. Dialog 2 follows when the gold
 * interface highlight shows. The repair, food-delivery and mail-delivery goals latch once true and
 * end the level together unless it is already completed.
 */
using UnityEngine;


public class ProvinceLevel03 : AbstractLevel {
    public InterfaceHighlight goldHighlight;

    public Waypoint2 house1;
    public Waypoint2 house2;
    public Waypoint2 house3Broken;
    public Waypoint2 house4Broken;

    private DeliveriesManager dm1;
    private DeliveriesManager dm2;
    private DeliveriesManager dm3;
    private DeliveriesManager dm4;

    public House tutorialDeliveryHouse;

    public GameObject deliveryButton;
    private bool d1sh = false; //деловой блок food delivery tutor
    private bool d2sh = false; // классический gold tutor

    private bool m1;
    private bool m2;
    private bool m3;
    

    public float timeBeforeDeliveryTutor;


    protected override void Start()
    {
        base.Start();
        // Moves the button and its children to layer 8 until Update restores the Default layer;
        // disabling both scripts keeps the button inert meanwhile.
        CommonActs.SetLayerRecursively(deliveryButton, 8);
        MarketClickDeliveryIcon mcdi = deliveryButton.GetComponent<MarketClickDeliveryIcon>();
        mcdi.enabled = false;
        AttentionClickDeliveryIcon acdi = deliveryButton.GetComponentInChildren<AttentionClickDeliveryIcon>();
        acdi.enabled = false;

		// Replaces any inspector value of tutorialDeliveryHouse with house1's House component, so
		// the public field's assigned value is not used.
		tutorialDeliveryHouse = house1.GetComponent<House>();

        dm1 = house1.GetComponent<DeliveriesManager>();
        dm2 = house2.GetComponent<DeliveriesManager>();
        dm3 = house3Broken.GetComponent<DeliveriesManager>();
        dm4 = house4Broken.GetComponent<DeliveriesManager>();
    }
		
    protected override void Update()
    {

        // timeBeforeDeliveryTutor is compared against seconds since the level loaded, e.g. a value
        // of 10 keeps the tutorial from starting in the first ten seconds.
        if (tutorialDeliveryHouse.status == House.HouseStates.simple && !d1sh && Time.timeSinceLevelLoad > timeBeforeDeliveryTutor && !manager.dialog.IsDialogPlaying )
        {
            CommonActs.SetLayerRecursively(deliveryButton, LayerMask.NameToLayer("Default"));
            AttentionClickDeliveryIcon acdi = deliveryButton.GetComponentInChildren<AttentionClickDeliveryIcon>();
            acdi.enabled = true;
            MarketClickDeliveryIcon mcdi = deliveryButton.GetComponent<MarketClickDeliveryIcon>();
            mcdi.enabled = true;
            manager.dialog.StartTurtorial();
            d1sh = true;
            manager.dialog.ShowDialog(1, true);
        }

        // Runs on every frame after the delivery dialog finishes.
        if (d1sh && !manager.dialog.IsDialogPlaying)
        {
            manager.dialog.EndTurtorial();
        }

        // The gold highlight triggers dialog 2 only after the delivery tutorial has started.
        if (d1sh && !d2sh && goldHighlight.Showing)
        {
            d2sh = true;
            manager.dialog.ShowDialog(2);
        }

        if (manager.curMode != LevelManager.GameMode.levelCompleted)
        {
            if (!m1) m1 = MissionRepair(0);
            if (!m2) m2 = MissionFoodDelivery(1, 4);
            if (!m3) m3 = MissionMailDelivery(2, 1);

            if (m1 && m2 && m3)
            {
                EndLevel();
            }
        }

        base.Update();
    }
}
