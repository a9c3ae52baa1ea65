/*
 * Runs a roadside money-taking character: in Start it prepares its body and exit waypoint, and in
 * each Update it picks the nearest courier carrying money, takes the cargo while animations and a
 * bag prop play, then waits out a cooldown. WaitingForPay switches it into the big-penalty mode.
 * In that mode it empties the given courier and then walks off, either along a SimpleObjectMover
 * waypoint route or by turning and sliding forward. It removes itself when the route ends or after
 * a delay. The flags isGeting, isTakingBigPenalty, goingAway and payed, shared between Update and
 * WaitingForPay, decide which branch runs each frame.
 */
using UnityEngine;
using System.Collections;

public class Thug : MonoBehaviour
{
	bool isTakingBigPenalty = false;
	public bool IsTakingBigPenalty
	{
		get { return isTakingBigPenalty; }
	}
	
	public GameObject thug;
	public GameObject big_bag;
	public GameObject small_bag;
	//-------------------
	bool isGeting = false;
	public bool payed = false; //сбивает наряд полис

	public bool Payed
	{
		get { return payed;}
	}

	bool goingAway = false; //при сбитии
	
	public bool IsGeting
	{
		get { return isGeting;}
	}
	public bool GoingAway
	{
		get { return goingAway;}
	}
	
	public int speedOfGoingAway = 18;
	public float disappearAfterSeconds = 3.0f;
	
	bool disapearring = false;
	Quaternion awayRotation;
	Quaternion currentRotation;
	
	float timer = 0.0f;
	public float cooldownTime = 3.0f;
	float cooldown = 0.0f;
	
	LevelManager manager;
	Baza baza;
	
	public int lookingDist = 250;
	public int reactingDist = 15;
	float minDist;
	public GameObject victim;
	public Transform directionToGoAway;
	
	SimpleObjectMover thugMover;
	
	void Start()
	{
		// baza supplies both the courier list that Update scans every frame and the waypoint
		// container searched below.
		manager = CommonActs.GetManager (this);
		baza = manager.BazaGO.GetComponent<Baza>();
		
		Rigidbody rbody = thug.GetComponent<Rigidbody>();
		if (!rbody)
		{
			// The body is given a weightless Rigidbody so that Update can move it later by setting
			// velocity.
			rbody = thug.gameObject.AddComponent("Rigidbody") as Rigidbody;
		}
		rbody.useGravity = false;
		rbody.mass = 70;
		
		big_bag.active = false;
		small_bag.active = false;
		
		thugMover = thug.GetComponent<SimpleObjectMover>();
		thugMover.destinationWP = directionToGoAway != null ? directionToGoAway.GetComponent<Waypoint2>() : null;
		// When directionToGoAway has no Waypoint2 of its own, the exit becomes the container
		// waypoint nearest to it. If the container is empty, curWP stays null and the no-mover
		// exit path in Update is used.
		if (thugMover.destinationWP == null && directionToGoAway != null)
		{
			WPContainer wpc = baza.wpContGO.GetComponent<WPContainer>();
			if (wpc != null)
			{
				float curMinDist = float.MaxValue;
				float curDist = 0.0f;
				Waypoint2 curWP = null;
				foreach (Waypoint2 wp in wpc.AllWaypoints)
				{
					curDist = Vector3.Distance(wp.transform.position, directionToGoAway.position);
					if (curDist < curMinDist)
					{
						curMinDist = curDist;
						curWP = wp;
					}
				}
				thugMover.destinationWP = curWP;
			}
		}
		
		SphereCollider sphereCld = GetComponent<SphereCollider>();
		if (sphereCld)
		{
			sphereCld.center = thug.transform.localPosition + new Vector3(0, 10, 0);
		}
	}
	
	
	void Update()
	{
		// This clears the big-penalty mode once it has no victim left and nothing is being taken,
		// so the character goes back to scanning for the nearest courier.
		if (payed && victim == null && !isGeting)
		{
			isTakingBigPenalty = false;
			payed = false;
		}
		
		if (cooldown > 0.0f)
		{
			cooldown -= Time.deltaTime;
		}
		
		if (baza.couriersOutside.Count > 0)
		{
			if (isTakingBigPenalty)
			{
				if (victim != null)
				{
					minDist = Vector3.Distance(victim.transform.position, transform.position); //дистанция от предыщего человека
				}
				// In big-penalty mode the victim was fixed by WaitingForPay, so the cooldown is
				// skipped and only its distance is measured.
				cooldown = 0.0f; //моментальный вызов следующего
			}
			
			if (cooldown <= 0.0f)
			{
				//когда наряд или полис только-только подошел
				if (!isTakingBigPenalty)
				{
					minDist = float.MaxValue;
					float newDist;
					foreach (GameObject courier in baza.couriersOutside)
					{
						newDist = Vector3.Distance(courier.transform.position, transform.position);
						// Only couriers carrying money can become the victim. If none qualifies,
						// minDist stays at MaxValue and the check below fails.
						if (newDist < minDist && courier.GetComponent<Courier>().cargo == Courier.PossibleCargo.money)
						{
							victim = courier;
							minDist = newDist;
						}
					}
				}
				
				// The cargo is emptied here, so the same courier cannot qualify again on later
				// frames.
				if (minDist <= lookingDist && !goingAway && minDist <= reactingDist && !isGeting)
				{
					isGeting = true;
					timer = 0.0f;
					
					thug.transform.LookAt(victim.transform);
					victim.transform.LookAt(thug.transform);
					
					Courier victom = victim.GetComponent<Courier>();
					thug.animation["idle"].speed = 1.3f;
					thug.animation.CrossFade("idle", 0.2f);
					// The wait passed to Pay matches the wave clip at 1.3 speed; for example, a
					// 2.6 s clip gives 2 s.
					victom.Pay(isTakingBigPenalty, thug.animation["wave"].length / 1.3f);
					
					victom.cargoAmount = 0;
					victom.cargo = Courier.PossibleCargo.none;
				}
			}
		}
		
		if (isGeting)
		{
			timer += Time.deltaTime;
			// Once the wave time has passed, the bag that matches the current mode is shown.
			if (timer > thug.animation["wave"].length / 1.3) //это правило для всех типов бабл-пакетов, т.к. малый - просто удлиненный большого
			{
				if (isTakingBigPenalty)
				{
					big_bag.active = true; //большой бабл-пакет
				}
				else 
				{
					small_bag.active = true; //маленькой бабл-пакет	
				}
			}
			
			// The idle clip length divided by 1.3 marks the end of the take. After that the
			// character either leaves (big penalty) or starts the cooldown, which blocks the next
			// scan for cooldownTime seconds.
			if (timer >= thug.animation["idle"].length / 1.3)
			{
				small_bag.active = false;
				if (isTakingBigPenalty) //ушек для наряда и полиса
				{
					//движение негра
					if (!goingAway)
					{
						goingAway = true;
						
						if (thugMover != null && thugMover.destinationWP != null) //если SimpleObjectMover существует тогда снимается блок и осуществляется выход через WayPoint
						{
							if (!thugMover.moving)
							{
								thugMover.GoToDestinationWP();
							}
							// A zero delay makes Dissapearring do nothing, so removal waits for
							// the mover's arrived check at the end of Update.
							disappearAfterSeconds = 0; //Не убирать, иначе объекты пропадут раньше чем "СимпМувер" сработает
						}
						else //если SimpleObjectMover не существует тогда объект,"Неф",просто по x,z и z,y меняется и идет в сторону
						{
							currentRotation = thug.transform.rotation;
							if (directionToGoAway != null)
							{
								thug.transform.LookAt(directionToGoAway.position);
								// Keeping only the yaw and roll stops the character from tilting
								// toward a target that sits higher or lower.
								thug.transform.eulerAngles = new Vector3(0, thug.transform.eulerAngles.y, thug.transform.eulerAngles.z);
							}
							else
							{
								thug.transform.Rotate(0, 180, 0); //по умолчанию поворот на 180 градусов
							}
							
							awayRotation = thug.transform.rotation;
							// The target rotation is only measured here; the turn itself happens
							// gradually through the Lerp below.
							thug.transform.rotation = currentRotation; //возвращает поворотна НЕФ обратно чтоб потом слегка его поворожить
						}
					}
					
					if (Quaternion.Angle(currentRotation, awayRotation) > 5.0f)
					{
						thug.transform.rotation = Quaternion.Lerp(thug.transform.rotation, awayRotation, Time.deltaTime * 2.0f); //Слегка незаметно поворачивает негра
					}
					
					if (!thug.animation.IsPlaying("go")) thug.animation.CrossFade("go");
					
					thug.rigidbody.velocity = thug.transform.forward * speedOfGoingAway;
					
					if(!disapearring)
					{
						StartCoroutine(Dissapearring());
						disapearring = true;
					}
				}
				else //совсместил с енд ап
				{
					isGeting = false;
					cooldown = cooldownTime;
				}
			}
		}
		
		// Falls back to the lookaround clip whenever no other clip is playing.
		if (!thug.animation.isPlaying)
		{
			thug.animation.Play("lookaround");
		}
		
		//чтобы после наряда убрать сквозной блок движения и то что не дает брать бабки
		if (goingAway && thugMover != null && thugMover.destinationWP != null && thugMover.arrived)
		{
			// The same teardown as in Dissapearring, but triggered when the waypoint exit has been
			// reached.
			foreach(GameObject go in CommonActs.getAllChilds(gameObject))
				Destroy(go);
			Destroy(this);
			Destroy(GetComponent<DefHighlight>());
		}
	}
	
	IEnumerator Dissapearring()
	{
		if(disappearAfterSeconds > 0) //Если больше 0 то срабатывает
		{
			yield return new WaitForSeconds(disappearAfterSeconds);
			
			foreach(GameObject go in CommonActs.getAllChilds(gameObject)) 
				Destroy(go);
			Destroy(this);
			Destroy(GetComponent<DefHighlight>());
		}
	}
	
	/// <summary>
	/// Marks this character as the one the given courier pays through the big penalty. A courier
	/// interrupted in the middle of a take gets OnPayEnd first. The collider and the waypoint block
	/// are switched off, so it no longer catches others or stops movement.
	/// </summary>
	public void WaitingForPay(GameObject courier)
	{
		payed = true;
		if (victim != null && isGeting) //сбили наряд/полис пока герой его оформлял
		{
			victim.GetComponent<Courier>().SendMessage("OnPayEnd");
		}
		victim = courier;
		isGeting = false;
		isTakingBigPenalty = true;	
		collider.enabled = false;
		GetComponent<Waypoint2>().isBlock = false;
		thug.animation.CrossFade("lookaround");
	}
}
