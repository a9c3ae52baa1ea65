/*
 * Copies the values set on this component into the LevelManager on the same GameObject at start,
 * under the manager's own field names: defaultRaschistkaCost becomes blockCleanCost and
 * raschistkaTime becomes blockCleanTime. Each frame it also runs a timer that switches the chosen
 * DeliveriesManager into a one-time need.
 */
using UnityEngine;

public class WSS1ClickLevel : MonoBehaviour {
	
	public DeliveriesManager clickDeliveryDomik;
	public float clickDeliveryTimeBefore = 15.0f;
	/// <summary>
	/// Counts seconds spent in defaultStatus during the default game mode.
	/// </summary>
	private float clickDeliveryTimeBeforeTimer = 0.0f;
	
	private LevelManager manager;
	
	public GameObject courier;
	public GameObject worker;
	public float workerSpeed = 220.0f;
	public float courierSpeed = 380.0f;
	public float distOfTouch = 20.0f;
	public float distToZaval = 25.0f;
	public int defaultOreAmount = 150;
	public int defaultRaschistkaCost = 50;
	public int defaultDeliveryRate = 23;
	public int defaultDeliveryOnceRate = 31;
	public int goldStartValue = 40;
	public int oreStartValue;
	public int courierPrice = 100;
	public int workerPrice = 100;
	public float raschistkaTime = 15.0f;
	
	
	public void Start () {
		// GetComponent returns null when no LevelManager is attached, so the assignments below
		// would then throw.
		manager = gameObject.GetComponent<LevelManager>();
		manager.courier = courier;
		manager.worker = worker;
		manager.workerSpeed = workerSpeed;
		manager.courierSpeed = courierSpeed;
		manager.distOfTouch = distOfTouch;
		manager.distToZaval = distToZaval;
		manager.defaultOreAmount = defaultOreAmount;
		manager.blockCleanCost = defaultRaschistkaCost;
		
		manager.oreStartValue = oreStartValue;
		manager.goldStartValue = goldStartValue;
		
		manager.defaultDeliveryRate = defaultDeliveryRate;
		manager.defaultDeliveryOnceRate = defaultDeliveryOnceRate;
		manager.courierPrice = courierPrice;
		manager.workerPrice = workerPrice;
		manager.blockCleanTime = raschistkaTime;
	}
	
	private void Update() {
		// This resets the timer on every frame while the one-time need is pending, so the next
		// countdown starts from zero once the status returns to default.
		if (clickDeliveryDomik.status == DeliveriesManager.DeliveriesManagerStatuses.haveNeedOnce) {
			clickDeliveryTimeBeforeTimer = 0;
		}
		if ((clickDeliveryDomik.status == DeliveriesManager.DeliveriesManagerStatuses.defaultStatus) && (manager.curMode == LevelManager.GameMode.def)) {
			clickDeliveryTimeBeforeTimer += Time.deltaTime;
		}
		// The mode is not checked here, so a timer that has already reached the threshold still
		// fires. With the default 15 s the trigger comes after about 900 frames at 60 fps.
		if ((clickDeliveryDomik.status == DeliveriesManager.DeliveriesManagerStatuses.defaultStatus) && (clickDeliveryTimeBeforeTimer >= clickDeliveryTimeBefore)) {
			clickDeliveryDomik.status = DeliveriesManager.DeliveriesManagerStatuses.haveNeedOnce;
		}
	}
}
