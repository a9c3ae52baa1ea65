/*
 * Orders a workshop paid from the base. Start takes the level's gold and ore targets as the price,
 * a click spends them, and OnCourierArrived marks the workshop paid.
 */
using UnityEngine;

public class Workshop : MonoBehaviour
{
	public Baza baza;
	
	private LevelManager manager;
	
	public int goldNeeded;
	public int oreNeeded;
	
	public bool payed;
	
	public bool ordered;
	
	public string buildingName = "Workshop";

	private void Start ()
	{
		manager = CommonActs.GetManager(this);
		baza = manager.BazaGO.GetComponent<Baza>();
		oreNeeded = manager.levelTargetOre;
		goldNeeded = manager.levelTargetGold;
	}
	
	public void OnIconClicked ()
	{
		// Resources are deducted only after SendCourierToPay succeeds, and ordered blocks any
		// second payment.
		if (baza.goldValue >= goldNeeded && baza.oreValue >= oreNeeded && !ordered && baza.SendCourierToPay(GetComponent<Waypoint2>())) {
			ordered = true;
			baza.goldValue -= goldNeeded;
			baza.oreValue -= oreNeeded;
		}
	}
	
	private void OnCourierArrived ()
	{
		payed = true;
	}
}
