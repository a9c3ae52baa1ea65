/*
 * Holds the cargo meshes of one courier model so courier scripts can show or hide each renderer.
 */
using UnityEngine;

public class CourierAnimCargo : MonoBehaviour {
	
    public GameObject bag;
    public GameObject medium_bag;
    public GameObject small_bag;
    public GameObject goods;
    public GameObject package;
    public GameObject gift;
    public GameObject rum;
}
