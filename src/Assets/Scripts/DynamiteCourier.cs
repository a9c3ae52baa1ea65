/*
 * Moves a courier from the base to the market, then to each Mine found at start, then back to the
 * base, where it destroys itself. Start fixes speed and visible cargo and builds the first path
 * with CommonActs.makeWay. Update checks arrival at way[0] each frame and picks the next path. It
 * then either holds the courier still for a timed stop or calls MoveToNextWP to steer it.
 * ChangeAnim swaps the animated child model when cargo is picked up or dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamiteCourier : MonoBehaviour {
	
	LevelManager manager;

	bool waiting = false;
	float waitingTimer = 0;
	float waitingMaxTime;
    GameObject infoPanGO;
    bool isCourierBicycle;

    GameObject objectWithAnim;
    CourierAnimCargo cargos;

    Waypoint2 marketWP;
    Waypoint2 baseWP;
    List<Waypoint2> mineWPs = new List<Waypoint2>();
	/// <summary>
	/// Waypoints still to travel. Index 0 is the current target, and entries are popped as they are
	/// reached.
	/// </summary>
	List<Waypoint2> way;
	float speed;
    float speedWithBox;
	
	
	// Use this for initialization
	void Start () {
        // The animated model must be the first child. ChangeAnim later replaces it, so cargos is
        // fetched again there.
        objectWithAnim = transform.GetChild(0).gameObject;
        cargos = objectWithAnim.GetComponent<CourierAnimCargo>();
		
		manager = CommonActs.GetManager(this);
        isCourierBicycle = manager.isCourierRiding;
		baseWP = manager.BazaGO.GetComponent<Waypoint2>();
		marketWP = manager.BazaGO.GetComponent<Baza>().marketWP;
        if (isCourierBicycle)
        {
            speed = manager.courierBicycleSpeed;
        }
        else
        {
            speed = manager.courierSpeed;
            speedWithBox = manager.courierWithBoxSpeed;
        }
		way = CommonActs.makeWay(baseWP, marketWP);
        startNewWay();
		
		// Mines are gathered once, and their list order is the visiting order, because each new
		// leg heads to mineWPs[0].
		List<Mine> mines = new List<Mine>(FindObjectsOfType(typeof(Mine)) as Mine[]);
		foreach(Mine m in mines)
		{
			mineWPs.Add(m.GetComponent<Waypoint2>());
		}
		
        if (isCourierBicycle)
        {
            cargos.bag.renderer.enabled = false;
            cargos.small_bag.renderer.enabled = false;
            cargos.medium_bag.renderer.enabled = true;
            cargos.goods.renderer.enabled = false;
            cargos.package.renderer.enabled = false;
            cargos.gift.renderer.enabled = false;

            objectWithAnim.animation["ride"].wrapMode = WrapMode.Loop;
        }
        else
        {
            objectWithAnim.animation["run"].wrapMode = WrapMode.Loop;
        }
		waitingMaxTime = manager.timeInHouse;
	}
    
    void startNewWay()
    {
        if(way.Count>1)
        {
            transform.position = way[0].transform.position;
            transform.LookAt(way[1].transform.position);
            // The Rigidbody is added on demand with gravity off, so the velocity set in
            // MoveToNextWP carries the courier in a straight line.
            if (rigidbody == null)
            {
                Rigidbody r = this.gameObject.AddComponent("Rigidbody") as Rigidbody;
                r.useGravity = false;
                r.mass = 70;
            }

            rigidbody.velocity = Vector3.zero;
        }
    }

	// Update is called once per frame
	void Update ()
    {
        // Arrival is handled only while not waiting, so a stop at the market or a mine is not
        // triggered again while it lasts.
        if (Vector3.Distance(transform.position, way[0].transform.position) <= manager.distOfTouch && !waiting)
        {
            if (way[0] == marketWP)
            {
                waiting = true;
                if (isCourierBicycle)
                {
                    cargos.gift.renderer.enabled = true;
                    cargos.goods.renderer.enabled = false;
                    cargos.package.renderer.enabled = false;
                }
                else
                {
                    ChangeAnim(true);
                }
                // The next leg runs from the market to the first remaining mine. The market entry
                // is dropped because the courier already stands on it.
                way = CommonActs.makeWay(marketWP, mineWPs[0]);
                way.RemoveAt(0);
            }
            else if (mineWPs.Contains(way[0]))
            {
                // Once this mine is removed from mineWPs, the new way still starts at it. On the
                // next touch it therefore falls through to the general branch, which pops it.
                // SendMessage then runs the Start methods on mss's object by name.
                mineWPs.Remove(way[0]);
                Mine mine = way[0].GetComponent<Mine>();
				mine.isBuild = false;
                mine.mss.SendMessage("Start");
                if (mineWPs.Count == 0)
                {
                    if (isCourierBicycle)
                    {
                        cargos.gift.renderer.enabled = false;
                        cargos.goods.renderer.enabled = false;
                        cargos.package.renderer.enabled = false;
                    }
                    else
                    {
                        ChangeAnim(false);
                    }
                    way = CommonActs.makeWay(way[0], baseWP);
                }
                else
                {
                    way = CommonActs.makeWay(way[0], mineWPs[0]);
                }
                waiting = true;
            }
            else if (way[0] == baseWP && mineWPs.Count == 0)
            {
                Destroy(this.gameObject);
            }
            else
            {
                // A blocked next waypoint stops the courier at the current one. The panel is made
                // once, and the early return skips MoveToNextWP, so the courier waits here until
                // isBlock clears.
                if (way.Count >= 2 && way[1].isBlock)
                {
                    rigidbody.velocity = Vector3.zero;

                    if (infoPanGO == null)
                    {
                        Baza baza = manager.BazaGO.GetComponent<Baza>();
                        infoPanGO = CommonActs.InstantiateInfoPan(way[1].GetComponent<Block>().infoPanPos, way[1].gameObject);
                        InfoPan ico = infoPanGO.GetComponent<InfoPan>();
                        if(ico!=null)
                        {
                            ico.Init(System.Convert.ToString(baza.dialog.InfopanelLabels["blocked_way"]),baza);
                        }
                        else
                        {
                            Destroy(infoPanGO);
                            Debug.LogError("cannot get InfoPanIcon component from "+infoPanGO.name+" for "+this.gameObject.name);
                        }

                        //stop animation while waiting
                        objectWithAnim.animation.Stop();
                    }
                    
                    return;
                }
                
                // A pass-through waypoint is dropped. If a blocked-way panel was shown, it is
                // removed and the animation resumes.
                way.RemoveAt(0);

                if(infoPanGO!=null)
                {
                    Destroy(infoPanGO);
                    objectWithAnim.animation.Play();
                }
            }
        }
		
		if(waiting)
		{
			// The stop lasts manager.timeInHouse seconds. During it the courier sits on layer 8
			// with zero velocity; afterwards it returns to layer 0 and may move again.
			waitingTimer += Time.deltaTime;
			if(waitingTimer>waitingMaxTime)
			{
				waitingTimer = 0;
				waiting = false;
                
                //recursively restore layers
                CommonActs.SetLayerRecursively(this.gameObject, 0);
			}
			else
			{
                if(this.gameObject.layer == 0)
                {
                    //recursively change layers
                    CommonActs.SetLayerRecursively(this.gameObject, 8);
                }
                rigidbody.velocity = Vector3.zero;
			}
		}
		else
		{
			MoveToNextWP();
		}
	}

    void MoveToNextWP()
    {
        // way[0] counts as passed when it lies almost behind the courier (over 160 degrees) or the
        // courier is nearer way[1] than way[0] is. With way[0] at x=0, way[1] at x=10 and the
        // courier at x=0.5, 9.5 < 10, so it snaps to x=0 and targets way[1].
        if(way.Count>1)
        {  
            Vector3 heading2points = way[0].transform.position - transform.position;    
            float angleBetween = Vector3.Angle(heading2points, transform.forward);

            float distToSecondWP = Vector3.Distance(transform.position, way[1].transform.position);
            float distBetweenWPs = Vector3.Distance(way[0].transform.position, way[1].transform.position);
            if(angleBetween>160 || distToSecondWP < distBetweenWPs)
            {
                transform.position = way[0].transform.position;
                way.RemoveAt(0);   
            }
        }        
        // Velocity is reset every frame along the facing toward way[0], which keeps the speed
        // constant and corrects the heading.
        transform.LookAt(way[0].transform);
        if (rigidbody == null)
        {
            Rigidbody r = this.gameObject.AddComponent("Rigidbody") as Rigidbody;
            r.useGravity = false;
            r.mass = 70;
        }
        rigidbody.velocity = transform.forward * speed;
    }

    void ChangeAnim(bool toBox)
    {
        GameObject animObj;
        if (toBox)
        {
            animObj = manager.courierBox;
        }
        else 
        {
            animObj = manager.courier;
        }
        
        // The new prefab's first child is reparented under the courier before its root is
        // destroyed. That order matters: otherwise the child would be destroyed with the root.
        Destroy(objectWithAnim);
        GameObject go = Instantiate(animObj, transform.position, transform.rotation) as GameObject;
        objectWithAnim = go.transform.GetChild(0).gameObject;
        objectWithAnim.transform.parent = transform;
        Destroy(go);
        cargos = objectWithAnim.GetComponent<CourierAnimCargo>();

        if (toBox)
        {
            cargos.package.renderer.enabled = false;
            cargos.goods.renderer.enabled = false;
            cargos.gift.renderer.enabled = true;
            objectWithAnim.animation["Take 001"].wrapMode = WrapMode.Loop;
        }
        else
        {
            cargos.bag.renderer.enabled = false;
            cargos.small_bag.renderer.enabled = false;
            cargos.medium_bag.renderer.enabled = false;
            objectWithAnim.animation["run"].wrapMode = WrapMode.Loop;
        }
    }
}
