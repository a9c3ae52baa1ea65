/*
 * Measures how long a block waypoint has been in cleaning status and reports that time as a
 * fraction of the level manager's blockCleanTime. On maze levels it also moves its sphere collider
 * to the origin and enlarges it when it starts.
 */
using UnityEngine;

public class Block : MonoBehaviour
{
	
	[HideInInspector]
	public bool orderedCleaning;


	private LevelManager manager;
	private Baza baza;

	public GameObject stone;
	public Transform infoPanPos;
	private GameObject infoPanGO;

	private float cleanTimer;
	private float cleanMaxTime;

	void Start ()
	{
		// On maze levels the collider is centred on the object with a radius of 7 (10 * 0.7).
		if (transform.parent.GetComponent<WPContainer>().isMaze)
		{
			SphereCollider s = GetComponent<SphereCollider>();
			s.center = new Vector3(0, 0, 0);
			s.radius = 10*.7f;
		}
		manager = CommonActs.GetManager(this);
		
		baza = manager.BazaGO.GetComponent<Baza>();
	
		if (baza == null)
		{
			Debug.LogError("cannot get Baza component from BazaGO");
		}

		// The integer overload of Random.Range excludes its upper bound, so the stone gets a yaw
		// of 0 to 359 degrees.
		stone.transform.Rotate(0, Random.Range(0, 360), 0);
		
		cleanTimer = 0;

		cleanMaxTime = manager.blockCleanTime;

		thisWP = GetComponent<Waypoint2>();
	}

	private Waypoint2 thisWP;
	

	void Update()
	{
		if (thisWP.status == Waypoint2.WPStatuses.cleaning)
		{
			// Only blocks or impassable waypoints accumulate cleaning time.
			if (thisWP.isBlock || thisWP.isImpassable)
			cleanTimer += Time.deltaTime;
		}
	}

	/// <summary>
	/// For example, 3 seconds into a 6-second clean this returns 0.5. Outside cleaning status it
	/// returns 0. It fetches Waypoint2 itself in case it is called before Start.
	/// </summary>
	public float GetCleaningProgress()
	{
		if (thisWP == null)
		{
			thisWP = GetComponent<Waypoint2>();
		}
		if (thisWP.status == Waypoint2.WPStatuses.cleaning)
		{
			return (cleanTimer / cleanMaxTime);
		}
		else
		{
			return 0;
		}
	}

}
