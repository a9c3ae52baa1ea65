/*
 * Sets up a simple level: Start instantiates one label from the mission prefab for each entry in
 * missions, stacked under the right-top object, and Update opens dialog 0 once, ten seconds after
 * the level loads. Mission1 to Mission3 compare the base's ore, workers and gold, respectively, to
 * fixed thresholds and swap the label's checker material to show the result.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level01 : MonoBehaviour 
{
	public DeliveriesManager clickDeliveryDomik;


	LevelManager manager;


	public GameObject courier;
	public GameObject worker;
	public float clickDeliveryTimeBefore = 15;
	public float workerSpeed = 220;
	public float courierSpeed = 380;
	
	public float distOfTouch = 20;
	public float distToZaval = 25;
	public int defaultOreAmount = 150;
	public int defaultRaschistkaCost = 50;
	public int defaultDeliveryRate = 23;
	public int defaultDeliveryOnceRate = 31;
	public int goldStartValue = 40;
	public int oreStartValue;
	public int courierPrice = 100;
	public int workerPrice = 100;

	public float cleanMaxTime = 15;
	public float penaltyMaxTime = 3;
	public int penaltySize = 15;

	public float timeBetweenCharactersGoOut = 0.3f;

	public string[] missions = new string[3];
	/// <summary>
	/// Labels in the same order as missions; Mission1 to Mission3 index 0 to 2 into it, so at least
	/// three entries are needed.
	/// </summary>
	List<GameObject> missions_obj = new List<GameObject>();
	public Vector2 poz_of_mission = new Vector2(7,233);
	public GameObject mission = null;

	public float timeBetweenSPs;
	public float timeSPToLive;
	public float timeSpecPropsForFirstTime;
	public float timeSpecPropsToShow;
	bool dialogStarted = false;
	// Use this for initialization
	void Start () 
	{
		manager = gameObject.GetComponent<LevelManager>();		
		for (int i = 0; i < missions.Length ; i++)
		{
			MissionInit(i);
		}
		
	}

	// Update is called once per frame
	void Update () 
	{
	    // Measured from level load, so the 10-second delay restarts on each load; dialogStarted
	    // limits it to one showing.
	    if (Time.timeSinceLevelLoad > 10 && !dialogStarted){
	        Dialog dialog = manager .dialog;
	        dialog.ShowDialog(0);
	        dialogStarted = true;

	    }
	}

	// Условия выполнения заданий

	bool Mission1()
	{
		Baza baza = manager .BazaGO.GetComponent<Baza>();
		// Strictly greater: 125 ore is not enough, 126 is.
		if (baza.oreValue > 125){
			missions_obj[0].renderer.material = checked_checkerMaterial;
			return true;
		}
		missions_obj[0].renderer.material= unchecked_checkerMaterial;
		return false;
	}

	bool Mission3()
	{
		Baza baza = manager .BazaGO.GetComponent<Baza>();
		if (baza.goldValue > 125)
		{
			missions_obj[2].renderer.material = checked_checkerMaterial;
			return true;
		}
		missions_obj[2].renderer.material = unchecked_checkerMaterial;
		return false;
	}

	bool Mission2()
	{
		Baza baza = manager .BazaGO.GetComponent<Baza>();

		// Counts only idle workers at the base and needs at least 3.
		if (baza.workersAvailable > 2){
			missions_obj[1].renderer.material = checked_checkerMaterial;
			return true;
		}
		missions_obj[1].renderer.material = unchecked_checkerMaterial;
		return false;
	}

	void MissionInit(int i)
	{
		missions_obj.Add(Instantiate(mission) as GameObject);
		missions_obj[i].transform.parent = GameObject.Find("right-top").transform;
		missions_obj[i].transform.localRotation = Quaternion.identity;
		// Each label sits 30 units below the previous one; with the default position, index 2
		// lands at y 173.
		missions_obj[i].transform.localPosition = new Vector3(poz_of_mission.x, poz_of_mission.y - i*30, -10);
		missions_obj[i].GetComponentInChildren<TextMesh>().text = missions[i];
	}	



	void EndMission()
	{
		Debug.Log("end of level");
	}

	public Material unchecked_checkerMaterial;
	public Material checked_checkerMaterial;


}
