/*
 * Runs a per-frame state machine for a monster whose parent object is a waypoint. In the idle
 * state it finds the nearest courier in baza.couriersOutside and, if that courier is close enough,
 * turns toward it and measures its path length to the monster's waypoint. When the courier will
 * reach that waypoint within the swing time, it starts the swinging, lifting, shaking, releasing
 * and idle cycle. Each state moves on when its animation stops playing, and shaking moves on when
 * its timer runs out. SetStatus starts each animation and calls the matching Courier method. Start
 * must run before Update, because baza and wpGO are set there.
 */
using UnityEngine;

public class Monster : MonoBehaviour {

	public enum MonsterStatuses {idle, swinging, lifting, shaking, releasing}

	/// <summary>
	/// The parent waypoint; courier paths are measured up to this object.
	/// </summary>
	GameObject wpGO;
	/// <summary>
	/// Swing length in seconds at animation speed 1; the trigger check divides it by the actual
	/// swing speed.
	/// </summary>
	float time4swing = 0.48f;
	/// <summary>
	/// Set only when a swing starts; the later states and SetStatus read it.
	/// </summary>
	GameObject courier;
	
	Baza baza;
	LevelManager manager;

	public float maxDistanceToLookAtCourier;

	public float maxTimeToShake = 5f;
	/// <summary>
	/// Grows only in shaking and is reset only when SetStatus enters idle.
	/// </summary>
	private float timerShake;

	public MonsterStatuses status;

	void Start () {
		manager = CommonActs.GetManager(this);
		baza = manager.BazaGO.GetComponent<Baza>();
		wpGO = transform.parent.gameObject;
		transform.LookAt(wpGO.transform.position);
	}

	void Update () {
		switch (status) {
		case MonsterStatuses.idle:
			animation.CrossFade("idle", 0.5f);
			// Any finite distance beats float.MaxValue, so a non-empty list always replaces this
			// default with a courier.
			GameObject closestObj = gameObject;
			float closestDistance = float.MaxValue;
			if (baza.couriersOutside.Count > 0) {
				foreach (GameObject couriersObject in baza.couriersOutside) {
					float dist = Vector3.Distance (couriersObject.transform.position, transform.position);
					if (dist < closestDistance) {
						closestObj = couriersObject;
						closestDistance = dist;
					}
				}

				if (closestDistance < maxDistanceToLookAtCourier) {
					Quaternion curRotQuat = transform.rotation;
					transform.LookAt (closestObj.transform.position);
					Quaternion rotQuat = transform.rotation;
					// Turning halfway to the target each frame shrinks the remaining angle
					// geometrically, for example 40° then 20° then 10°.
					transform.rotation = Quaternion.Lerp (curRotQuat, rotQuat, 0.5f);
					Courier closestCourier = closestObj.GetComponent<Courier> ();
					// For a stopped courier, a positive distance divided by zero velocity gives
					// infinity, so the swing test below fails.
					float velocity = closestObj.rigidbody.velocity.magnitude;
					// Path length sums the leg to nextWP and then each way segment up to wpGO.
					// Example: 3 to nextWP, 4 from nextWP to way[0], 5 to way[1] (which is wpGO)
					// gives 12.
					float distanceToNextWay = Vector3.Distance (closestObj.transform.position, closestCourier.nextWP.transform.position);
					float distance = 0f;
					bool findWP = false;
					if (closestCourier.nextWP.gameObject == wpGO) {
						distance = distanceToNextWay;
						findWP = true;
					} else {
						distance += distanceToNextWay;
						// The loop stops once wpGO is found, after that segment has been added.
						for (int i = 0; (!findWP) && (i < closestCourier.way.Count); i++) {
							if (i == 0) {
								distance += Vector3.Distance (closestCourier.way [i].gameObject.transform.position, closestCourier.nextWP.transform.position);
							} else {
								distance += Vector3.Distance (closestCourier.way [i].gameObject.transform.position, closestCourier.way [i - 1].gameObject.transform.position);
							}
							if (closestCourier.way [i].gameObject == wpGO) {
								findWP = true;
							}
						}
					}

					if (!findWP) {
						Debug.LogWarning ("Monster haven't found monster wp in courier way");
					} else {
						// Example: time4swing 0.48 at speed 1 and a courier moving 6 units/s; the
						// swing starts at a path distance of 2.88 or less.
						if (distance / velocity <= time4swing / animation["swing"].speed) {
							courier = closestObj;
							SetStatus(MonsterStatuses.swinging);
						}
					}
				} else {
					LookAtWP();
				}
			} else {
				LookAtWP();
			}
			break;
		case MonsterStatuses.swinging:
			// Snaps straight to the courier, without the half-step turn used in idle.
			transform.LookAt(courier.transform.position);
			if (!animation.IsPlaying("swing")) {
				SetStatus(MonsterStatuses.lifting);
			}
			break;
		case MonsterStatuses.lifting:
			if (!animation.IsPlaying("lift")) {
				SetStatus(MonsterStatuses.shaking);
			}
			break;
		case MonsterStatuses.shaking:			
			if (timerShake >= maxTimeToShake) {
				SetStatus (MonsterStatuses.releasing);
			}	
			else{
				timerShake += Time.deltaTime;
				// Replays oneShake on the monster and the courier each time it ends, until
				// timerShake reaches maxTimeToShake.
				if(!animation.IsPlaying("oneShake")){
					animation.CrossFade("oneShake");
					courier.animation.CrossFade("oneShake");
				}
			}
			break;
		case MonsterStatuses.releasing:
			if (!animation.IsPlaying("release")) {
				SetStatus(MonsterStatuses.idle);
			}
			break;
		}
	}

	/// <summary>
	/// Idle plays no animation here because Update crossfades "idle" every frame in that state.
	/// </summary>
	public void SetStatus (MonsterStatuses newStatus) {
		switch (newStatus) {
		case MonsterStatuses.idle:
			status = MonsterStatuses.idle;
			timerShake = 0;
			break;
		case MonsterStatuses.swinging:
			status = MonsterStatuses.swinging;
			animation.CrossFade("swing");
			break;
		case MonsterStatuses.lifting:
			status = MonsterStatuses.lifting;
			animation.CrossFade("lift");
			Courier courierObj = courier.GetComponent<Courier>();
			if (courierObj == null) {
				Debug.LogError ("monster \"" + gameObject.name + "\" cannot get \"Begunok\" component from courier object");
			}
			courierObj.PenaltyLift();
			break;
		case MonsterStatuses.shaking:		
			status = MonsterStatuses.shaking;
			animation.CrossFade("oneShake");
			courierObj = courier.GetComponent<Courier>();
			if (courierObj == null) {
				Debug.LogError ("monster \"" + gameObject.name + "\" cannot get \"Begunok\" component from courier object");
			}
			courierObj.Shaking();
			break;
		case MonsterStatuses.releasing:
			status = MonsterStatuses.releasing;
			animation.CrossFade("release");
			courierObj = courier.GetComponent<Courier>();
			if (courierObj == null) {
				Debug.LogError ("monster \"" + gameObject.name + "\" cannot get \"Begunok\" component from courier object");
			}
			courierObj.Release();
			break;
		}
	}

	/// <summary>
	/// Makes the same halfway turn as toward a courier, but aimed at the waypoint.
	/// </summary>
	void LookAtWP () {
		Quaternion curRotQuat = transform.rotation;
		transform.LookAt(wpGO.transform.position);
		Quaternion rotQuat = transform.rotation;
		transform.rotation = Quaternion.Lerp(curRotQuat, rotQuat, 0.5f);
	}
}
