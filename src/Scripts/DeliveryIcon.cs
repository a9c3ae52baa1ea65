/*
 * Pulses a clickable icon above a house while its deliveries manager reports a need, and otherwise
 * parks it on layer 8 at its original scale. Start finds the level manager, House and
 * DeliveriesManager once. Update then re-checks house status, need and game mode every frame. A
 * click switches the game mode, flags the deliveries manager and forwards the click to the house.
 */
using UnityEngine;

public class DeliveryIcon : MonoBehaviour
{
	private LevelManager manager;
	private House house;
	private DeliveriesManager deliveriesManager;

	private float maxSize;
	private float growStep;
	private float origSize; // переменные для пульсации иконки взаимодействия со зданием-доставщиком почты
	public float maxScale = 1.28f;
	private bool isGrowing = true;
	public float pulseCycleTime = 2.0f;
	
	// Use this for initialization
	void Start ()
	{
		manager = CommonActs.GetManager(this);
		// GetHouse runs while deliveriesManager is still null, so it walks up the parents starting
		// above this object; GetDeliveriesManager then takes the component from the house's own
		// object.
		house = GetHouse ();
		deliveriesManager = GetDeliveriesManager ();
		if (house == null || !house.highlight.IsSelected) {
						gameObject.layer = 8;
				}
		maxSize = transform.localScale.x * maxScale;
		// With scale 1, maxScale 1.28 and pulseCycleTime 2, growStep is 0.28 / 2 / 2 = 0.07 per
		// second, so each grow or shrink half lasts about 4 seconds.
		growStep = (maxSize - transform.localScale.x) / pulseCycleTime / 2.0f;
		origSize = transform.localScale.x;
	}
	
	// Update is called once per frame
    // ограничиваем работу иконки только для доставки почты
	void Update ()
	{
		if (deliveriesManager && house) {
						if (house.status == House.HouseStates.simple
								|| house.status == House.HouseStates.waterUpgraded
								|| house.status == House.HouseStates.elUpgraded
								|| house.status == House.HouseStates.fullyUpgraded) {
								if (deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.haveNeed) {
										// In a mode other than def or waySelect, neither branch
										// runs, so the icon keeps its current layer and scale.
										if (manager.curMode == LevelManager.GameMode.def) {
												gameObject.layer = 0;
												animateIcon ();
										}
										if (manager.curMode == LevelManager.GameMode.waySelect) {
												gameObject.layer = 8;
												restoreIcon ();
										}
								} else {
										gameObject.layer = 8;
										restoreIcon ();
								}
						} else {
								gameObject.layer = 8;
								restoreIcon ();
						}
				} else {
						gameObject.layer = 8;
						restoreIcon ();
				}
	}

    // Анимация пульсации иконки
	private void animateIcon() {
		Vector3 tScale = transform.localScale;
		
		if( isGrowing ) {
			transform.localScale = new Vector3( tScale.x + growStep * Time.deltaTime, tScale.x + growStep * Time.deltaTime, 0 );
		} else {
			transform.localScale = new Vector3( tScale.x - growStep * Time.deltaTime, tScale.x - growStep * Time.deltaTime, 0 );
		}
        float res = origSize * maxScale;
		
		// Limits are checked against the scale from before this frame's step, so the icon can pass
		// a limit by one step before it turns.
		if( isGrowing && tScale.x >= res ) {
			isGrowing = false;
		}
		res = origSize;
		if( !isGrowing && tScale.x <= res ) {
			isGrowing = true;
		}
	}
	
    // возвращение иконки к начальному состоянию без пульсации
	void restoreIcon() {
		// origSize is the x scale taken at Start, and it is used for both x and y.
		transform.localScale = new Vector3( origSize, origSize, 1 );
	}

    // если щелкаем иконку, то игра вернется в обычный режим, а этот режим смутит рабочего-доставщика почты,
    // поэтому здесь изменяем режим работы игры
	void OnMouseDown ()
	{
		SendMessageUpwards("WSMSwitch", true);
		deliveriesManager.FirstClick = true;
		house.OnMouseDown ();
	}
	
    // возвращает ссылку домик
	House GetHouse() {
		if (deliveriesManager != null) {
						return deliveriesManager.GetComponent<House>();
				} else {
						House hs = null;
						Transform targTransform = this.transform.parent;
						while (hs == null && targTransform != null) {
								hs = targTransform.GetComponent<House>();
								targTransform = targTransform.transform.parent;
						}
						return hs;
				}
	}
	
    // возвращает ссылку на менеджер доставок
	DeliveriesManager GetDeliveriesManager() {
		if (house != null) {
			return house.GetComponent<DeliveriesManager>();			
		}
		else {
			DeliveriesManager dm = null;
			Transform targTransform = this.transform.parent;
			while (dm == null && targTransform != null) {
				dm = targTransform.GetComponent<DeliveriesManager>();
				targTransform = targTransform.transform.parent;
			}
			return dm;
		}
	}
}
