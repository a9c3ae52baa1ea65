/*
 * Shows an ok mark above a house whose DeliveriesManager status is servedNeed, in both waySelect
 * and def mode, and puts it on layer 8 otherwise. The DeliveriesManager is looked up again each
 * frame until one is found, and while the mark shows, hovering swaps its material to notOk.
 */
using UnityEngine;

public class OkIcon : MonoBehaviour
{
	public Material ok;
	public Material notOk;
	
	private LevelManager manager;
	private DeliveriesManager deliveriesManager;
	private House house;
	
	void Start ()
	{
		manager = CommonActs.GetManager(this);
		// GetDeliveriesManager runs while house is still null, so it walks up the parents;
		// GetHouse then reads House from the manager's object.
		deliveriesManager = GetDeliveriesManager();
		house = GetHouse();
		
		if (deliveriesManager == null)
		{
			gameObject.layer = 8;
		}
	}
	
	void Update ()
	{
		if (deliveriesManager == null)
		{
			// Retried each frame so an icon created before its manager exists still attaches
			// later.
			deliveriesManager = GetDeliveriesManager();
		}
		
		if (deliveriesManager)
		{
			if (manager.curMode == LevelManager.GameMode.waySelect && deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.servedNeed)
			{
				gameObject.layer = 0;
			}
			if (manager.curMode == LevelManager.GameMode.waySelect && deliveriesManager.status != DeliveriesManager.DeliveriesManagerStatuses.servedNeed)
			{
				gameObject.layer = 8;
				// Resetting to ok when hiding means a hover material does not carry over to the
				// next time the mark shows.
				renderer.material = ok;
			}
			if (manager.curMode == LevelManager.GameMode.def && deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.servedNeed)
			{
				gameObject.layer = 0;
			}
			else if (manager.curMode == LevelManager.GameMode.def && deliveriesManager.status != DeliveriesManager.DeliveriesManagerStatuses.servedNeed)
			{
				gameObject.layer = 8;	
			}
			
			
		}
	}
	
	void OnMouseOver()
	{
		// Material swaps only while the mark is meant to be visible, and OnMouseExit undoes them
		// under the same condition.
		if (deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.servedNeed)
		{
			renderer.material = notOk;
		}
	}
	
	void OnMouseExit()
	{
		if (deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.servedNeed)
		{
			renderer.material = ok;
		}
	}
	
	void OnMouseDown()
	{
	}
	
	/// <summary>
	/// Returns the manager on the known house if there is one; otherwise it returns the nearest
	/// ancestor's DeliveriesManager, or null.
	/// </summary>
	private DeliveriesManager GetDeliveriesManager()
	{
		if (house != null)
		{
			return house.GetComponent<DeliveriesManager>();
		}
		
		DeliveriesManager _deliveriesManager = null;
		Transform parentTransform = transform.parent;
		while (_deliveriesManager == null && parentTransform != null)
		{
			_deliveriesManager = parentTransform.GetComponent<DeliveriesManager>();
			parentTransform = parentTransform.transform.parent;
		}
		return _deliveriesManager;
	}
	
	private House GetHouse()
	{
		if (deliveriesManager != null)
		{
			return deliveriesManager.GetComponent<House>();
		}
		
		House house = null;
		Transform parentTransform = transform.parent;
		while (house == null && parentTransform != null)
		{
			house = parentTransform.GetComponent<House>();
			parentTransform = parentTransform.transform.parent;
		}
		return house;
	}
}
