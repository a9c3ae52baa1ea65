/*
 * An ore chunk icon on a waypoint that stays hidden on layer 8 until MakeBag shows it. Its ore
 * value appears in a hover panel. A click asks the base to send a courier to pick the chunk up,
 * and a refusal shows a negative panel that is removed after two seconds. Once a courier is sent,
 * hovers and clicks do nothing until MakeBag clears the flag.
 */
using UnityEngine;

public class ZavalOreChunkIcon : MonoBehaviour {
	
	private LevelManager manager;
	private Baza baza;
	private bool courierSend = false;
	public Transform valuesInfoPanTransform;
	private GameObject valuesInfoPanGO;
	
	private float infoPanTime = 2f;
	private float infoPanTimer = 0;
	
	private int oreAmount;
	
	public int OreAmount
	{
		get
		{ return oreAmount; }
	}

	void Start () {
		gameObject.layer = 8;
		manager = CommonActs.GetManager(this);
		baza = manager.BazaGO.GetComponent<Baza>();
		// The ore value is the level's per-block profit scaled by the parent waypoint's
		// multiplier. For example, 10 × 3 gives 30.
		oreAmount = manager.blockOreProfit * transform.parent.GetComponent<Waypoint2>().oreMultiplier;
	}
	
	void Update () {
		// A timer above zero means a negative panel is counting down. When it reaches 2 seconds,
		// the panel is destroyed and the timer is reset.
		if(valuesInfoPanGO && infoPanTimer > 0 && infoPanTimer < infoPanTime)
			infoPanTimer += Time.deltaTime;
		else if(valuesInfoPanGO && infoPanTimer >= infoPanTime)
		{
			Destroy(valuesInfoPanGO);
			infoPanTimer = 0;
		}
	}
	
	public void MakeBag()
	{
		gameObject.layer = 0;
		courierSend = false;
	}
	
	void OnMouseOver()
	{
		if(!courierSend && valuesInfoPanGO == null && valuesInfoPanTransform != null)
		{
			valuesInfoPanGO = Instantiate(manager.infoPanGO, valuesInfoPanTransform.position, Quaternion.identity) as GameObject;
			// The panel is tilted 45 degrees about X and parented under the level manager, not
			// under this icon.
			valuesInfoPanGO.transform.Rotate(new Vector3(45, 0, 0));
			valuesInfoPanGO.transform.parent = manager.transform;
			InfoPan panel = valuesInfoPanGO.GetComponent<InfoPan>();
			if(panel != null)
			{
				panel.ore = oreAmount;
				panel.orePlus = true;
				panel.couriers = 1;
				panel.Init(System.Convert.ToString(baza.dialog.BuildingNames["Ore_chunk"]), baza);
			}
			else
			{
				Destroy (valuesInfoPanGO);
				Debug.LogError("cannot get InfoPanIcon component from " + valuesInfoPanGO.name + " for " + gameObject.name);
			}
		}
	}
	
	void OnMouseExit()
	{
		if(valuesInfoPanGO != null)
		{
			InfoPan ip = valuesInfoPanGO.GetComponent<InfoPan>();
			// A hover panel goes at once; a negative panel waits for its countdown.
			if(!ip.negative)
				Destroy (valuesInfoPanGO);
			else if(infoPanTimer >= infoPanTime)
			{
				Destroy (valuesInfoPanGO);
				infoPanTimer = 0;
			}
		}
	}
	
	void OnMouseDown()
	{
		if(!courierSend)
		{
			// courierSend is set only when the base accepts the pickup, so a refused click can be
			// retried.
			if(baza.SendCourierToPickUp(transform.parent.GetComponent<Waypoint2>()))
			{
				courierSend = true;
			}
			else
			{
				if(valuesInfoPanGO != null)
					Destroy (valuesInfoPanGO);
				valuesInfoPanGO = Instantiate(manager.infoPanGO, valuesInfoPanTransform.position, Quaternion.identity) as GameObject;
				valuesInfoPanGO.transform.Rotate(new Vector3(45, 0, 0));
				valuesInfoPanGO.transform.parent = manager.transform;
				
				baza.dialog.ShowMessageInfoPanel(0,0,0,1,valuesInfoPanGO);
				// Starting the timer at one frame's time arms the two-second countdown in Update.
				infoPanTimer = Time.deltaTime;
			}
		}
	}
}
