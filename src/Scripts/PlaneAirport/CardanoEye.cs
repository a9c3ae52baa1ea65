/*
 * Turns the object each frame to face the mouse cursor's world point.
 */
using UnityEngine;

public class CardanoEye : MonoBehaviour {

	void Update () 
	{
		transform.LookAt(Camera.main.ScreenToWorldPoint(Input.mousePosition));	
	}
}
