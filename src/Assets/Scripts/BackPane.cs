/*
 * Holds GameObject references as public fields, which Unity serializes and lets you assign in the
 * Inspector; the class has no methods, so it does nothing with them by itself.
 */
using UnityEngine;

public class BackPane : MonoBehaviour {

	public GameObject baza;

	/// <summary>
	/// The fields come in sets named by the suffixes Province, Desert and Water; only the Water set
	/// adds a baza counterpart.
	/// </summary>
	public GameObject mineProvince;
	public GameObject domikProvince;
	public GameObject marketProvince;

	public GameObject mineDesert;
	public GameObject domikDesert;
	public GameObject marketDesert;

	public GameObject mineWater;
	public GameObject domikWater;
	public GameObject marketWater;
	public GameObject bazaWater;

	public GameObject wp;

	public GameObject zaval;
	public GameObject dirt;
	public GameObject garbage;
	public GameObject garbage2;
	public GameObject brokenBridgeLeft;
	public GameObject brokenBridgeRight;
	public GameObject waterMill;
	public GameObject emptyBuilding;

	public GameObject waterTank;
	public GameObject powerPlant;

	public GameObject tree1;
	public GameObject tree2;
	public GameObject fir1;
	public GameObject fir2;

	public GameObject thug;
	
}
