/*
 * Animates a plane taking off once the parent University is built. After appearingDelay it moves
 * to layer 0, accelerates along its forward axis, pitches toward -45 degrees once near full speed,
 * and then levels out after climbing height units. Its shadow stays at the starting height and
 * fades in as the plane climbs. The plane destroys itself when no camera sees it any more.
 */
using UnityEngine;

public class PlaneAirport : MonoBehaviour 
{

	public float movingSpeed;
	public float height; 
	public float timeToSpeedUp;
	public float timeToRotate;
	public float appearingDelay;
	private float currentSpeed;
	private float startY;
	private float timer;
	private float disappearigDelay;

	public GameObject shadow;

	private Transform shadowTransform ;
	University university;

	void Start () 
	{
		startY = transform.position.y;
		shadowTransform = shadow.transform;
		CommonActs.SetLayerRecursively(gameObject, 8);
		university = transform.parent.GetComponent<University> ();
		timer = 0;
		disappearigDelay = appearingDelay * 2;
	}

	void Update () 
	{
		if (university.isBuild)
		{
			timer += Time.deltaTime;
			if (timer > appearingDelay)
			{
				CommonActs.SetLayerRecursively(gameObject, 0);
				// A lerp with a per-frame factor approaches movingSpeed without reaching it
				// exactly, hence the 0.1 threshold below rather than an equality test.
				currentSpeed = Mathf.Lerp (currentSpeed, movingSpeed, timeToSpeedUp*Time.deltaTime);
				transform.Translate (transform.forward * currentSpeed * Time.deltaTime, Space.World);
				if (movingSpeed-currentSpeed<0.1f)
				{
					if (transform.position.y-startY<height)
					{  
						Quaternion startRotation = transform.rotation;
						Quaternion finalRotation = Quaternion.Euler(-45, transform.localRotation.eulerAngles.y,transform.localRotation.eulerAngles.z);
						transform.rotation = Quaternion.Lerp(startRotation, finalRotation, Time.deltaTime*timeToRotate);
					}
				}	  
				if (transform.position.y-startY>=height)
				{
					if (Mathf.Abs(transform.localRotation.eulerAngles.x)>3)
					{ 
						Quaternion startRotation = transform.rotation;
						Quaternion finalRotation = Quaternion.Euler(0f, transform.localRotation.eulerAngles.y,transform.localRotation.eulerAngles.z);
						transform.rotation = Quaternion.Lerp(startRotation, finalRotation, Time.deltaTime*timeToRotate);
					}
				}
				shadow.transform.rotation = shadowTransform.rotation;
				shadow.transform.position = transform.position + new Vector3 (0f, startY - transform.position.y, 0f);
				// Alpha is the climbed fraction of height, e.g. 5 units of 10 gives 0.5, and it
				// keeps rising above 1 once the plane passes height.
				shadow.renderer.material.SetFloat("_Alpha", (transform.position.y-startY)/height);
			}
		}
	}
	
	void OnBecameInvisible() 
	{
		if (university.isBuild) {
			Destroy (gameObject);
		}
	}
	
}
