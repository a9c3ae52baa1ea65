/*
 * Forms one node of a doubly linked waypoint chain and offers helpers that clone this node and
 * splice the clone in before or after it. OnRaschistkaStart records the start time and the child
 * count. While removeByParts is set, Update then destroys one child each time the elapsed fraction
 * of the clearing time passes the next part. OnRaschistkaEnd clears isZaval, moves the whole
 * hierarchy to layer 8 and removes one more child. A mouse click forwards this node to baza via
 * SendMessage("OnWPClicked").
 */
using UnityEngine;

public class Waypoint : MonoBehaviour {
	
	public string newNodeName = "wp";
	public Waypoint previous;
	public Waypoint next;
	public float addOffset = 50.0f;
	public bool isBaza = false;
	public bool isRoute = false;
	public bool isZaval = false;
	public bool removeByParts;
	public bool isHaveMail;
	public bool isNeedMail;
	public Waypoint baza;
	public enum WPStatuses{defaultStatus, raschistka}
	public WPStatuses status = WPStatuses.defaultStatus;
	private float raschistkaStartedTime;
	private float raschistkaTime;
	private int parts;
	private int partsDestroyed;

	void Start(){
	}

	void Update () {
		if (status == WPStatuses.raschistka && removeByParts) {
			// Example: raschistkaTime 10 with 5 parts gives 2 s per part; at 2.6 s, round(1.3) is
			// 1. Only one part goes per frame, even if several are due.
			int currPart = Mathf.RoundToInt((Time.timeSinceLevelLoad - raschistkaStartedTime) / (raschistkaTime / parts));
			if(currPart > partsDestroyed){
				DestroyPart();
			}
		}
	}

	void DestroyPart () {
		int n = 0;
		// The loop only counts children; each call destroys the first child and no other.
		foreach(Transform child in gameObject.transform){
			n++;
			if(n == 1){
				Destroy(child.gameObject);
			}
		}
		// The counter rises even when there is no child left to destroy.
		partsDestroyed++;
	}

	void OnRaschistkaStart (float time) {
		raschistkaTime = time;
		parts = transform.childCount;
		raschistkaStartedTime = Time.timeSinceLevelLoad;
		status = WPStatuses.raschistka;
	}

	void OnRaschistkaEnd (bool zu) {
		isZaval = false;
		SetLayerRecursively(gameObject, 8);
		DestroyPart ();
	}

	void OnMouseDown () {
		baza.SendMessage("OnWPClicked", this);
	}

	void SetLayerRecursively (GameObject obj, int newLayer) {
		obj.layer = newLayer;
		foreach(Transform child in obj.transform){
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}
	
	/// <summary>
	/// Places the clone addOffset to the left and splices it between previous and this. A
	/// SphereCollider is always added.
	/// </summary>
	public GameObject AddPrev ()
	{
		GameObject newNode = Instantiate (this.gameObject) as GameObject;
		if(transform.parent){
			newNode.transform.parent = transform.parent;
		}
		newNode.transform.position = this.transform.position + Vector3.right * this.addOffset * -1f;
		newNode.transform.localScale = this.transform.localScale;
		newNode.name = newNodeName;
		Waypoint wp = newNode.GetComponent<Waypoint>();
		if(wp){
			if(previous){
				this.previous.next = wp;
			}
			wp.previous = this.previous;
			wp.gameObject.AddComponent("SphereCollider");
			this.previous = wp;
			wp.next = this;
		}
		return newNode;
	}	
	
	/// <summary>
	/// The name is padded to three digits from the parent's child count, which already includes the
	/// clone. Example: 7 children give "wp007". A collider is added only when a next node existed.
	/// </summary>
	public GameObject AddNext () {
		GameObject newNode = Instantiate (this.gameObject) as GameObject;
		string strChildCount = string.Empty;
		if(transform.parent){
			newNode.transform.parent = transform.parent;
			strChildCount = transform.parent.transform.childCount.ToString();
		}
		if(strChildCount.Length == 1){
			strChildCount = "00" + strChildCount;
		}else if(strChildCount.Length == 2){
			strChildCount = "0" + strChildCount;
		}
		newNode.name = newNodeName + strChildCount;
		newNode.transform.position = this.transform.position + Vector3.right * this.addOffset;
		newNode.transform.localScale = this.transform.localScale;
		Waypoint wp = newNode.GetComponent<Waypoint> ();
		if(wp){
			if(next){
				this.next.previous = wp;
				wp.next = this.next;
				wp.gameObject.AddComponent("SphereCollider");
			}
			this.next = wp;
			wp.previous = this;
		}
		
		return newNode;
		
	}
	
	/// <summary>
	/// Replaces next without relinking the old next node, which keeps its previous pointing here.
	/// </summary>
	public GameObject AddAlter()
	{
		GameObject newNode = Instantiate(this.gameObject) as GameObject;
		if(transform.parent){
			newNode.transform.parent = transform.parent;
		}
		newNode.transform.position = this.transform.position + Vector3.right * this.addOffset;
		newNode.transform.localScale = this.transform.localScale;
		newNode.name = newNodeName;
		Waypoint wp = newNode.GetComponent<Waypoint>();
		if(wp){
			this.next = wp;
			wp.previous = this;
		}
		return newNode;
	}
}
