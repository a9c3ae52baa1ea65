/*
 * Keeps one node of a waypoint graph: each node holds a list of neighbor nodes, and links are
 * meant to run both ways. In the editor it draws red lines to its neighbors. Its editing methods
 * create new nodes under the parent WPContainer and rewire the links, while OnDestroy unlinks the
 * removed node. Status changes may swap the sphere's material. OnCleaningStart and OnCleaningEnd
 * drive the dust emitter and clear the block or dirt state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Start and Update also run in the editor, which is what lets Update draw the neighbor lines while
/// editing.
/// </summary>
[ExecuteInEditMode]
public class Waypoint2 : MonoBehaviour
{
	/// <summary>
	/// InsertWP and AddWP add each link in both directions, and OnDestroy removes this node from
	/// every neighbor's list. Null entries are tolerated by Update and OnDestroy.
	/// </summary>
	public List<Waypoint2> neighbors = new List<Waypoint2>();
    public bool isBaza;
    public bool isBlock;
    public bool isImpassable;
    public bool isDirt;
    public bool isMonster;
    public ZavalOreChunkIcon oreChunkBag;
	public WPStatuses status;
    public enum WPStatuses
    {
        defaultStatus = 0,
		cleaning = 1,
		isBrokenBuilding = 10,
		isConstructionPos = 11,
		isHouse = 12,
		isBuildArea = 20,
		isBuildAreaPos = 21,
		isHouseWaterUpgraded = 30,
		/// <summary>
		/// This shares the value 30 with isHouseWaterUpgraded, so a comparison against status
		/// cannot tell the two apart.
		/// </summary>
		isHouseWaterUpgradedPos = 30, 
        editInsertVariant = 50,
        editInsertStart = 51,
        editLinkStart = 52,
        editLinkVariant = 53,
        editUnlinkStart = 54,
        editUnlinkVariant = 55,
        impPointVar = 61,
        impPoint = 62,
		editWayConstrStart = 63,
        waiting = 99,
		inactive = 100,
        withBonusBox = 101,
        withStaticBonusBox = 102
    }
    public bool isMine;
    public LevelManager manager;
    public Material blueWPMat;
    public Material redWPMat;
    public Material staticBonusBoxWPMat;
    public Material bonusBoxWPMAt;
    public GameObject defaultWP;

    /// <summary>
    /// Used by AddWP as the distance along X or Z from this node to the new one.
    /// </summary>
    public float addOffset = 50f;
    /// <summary>
    /// Prefix for created nodes, followed by the container's count padded to at least three digits.
    /// </summary>
    public string newNodeName = "wp";
    public int oreMultiplier = 1;

    public GameObject dust;
    public GameObject monsterGO;
    public GameObject wpSphere;

    public bool forPeskohod;
	public bool currentSandWalker;

	void Start()
	{
        if (manager == null)
        {
            manager = CommonActs.GetManager(this);
        }
        if (isBlock)
        {
            // Layer 0 is Unity's Default layer. OnCleaningEnd later moves a non-dirt node to layer
            // 8.
            gameObject.layer = 0;
        }
		// With no sphere assigned, the node's own object is used if it has a renderer. Only in the
		// editor is a missing sphere reported.
		if (wpSphere == null && renderer != null)
		{
			wpSphere = gameObject;
		}
		if (wpSphere == null && renderer == null &&  !Application.isPlaying)
		{
			Debug.LogError("Cannot find waypoint sphere gameObject at " + gameObject.name);
		}
        // Dirt always implies a block, so OnCleaningEnd's dirt branch can rely on isBlock being
        // set.
        if (isDirt && !isBlock)
        {
            isBlock = true;
        }
	}

	void Update ()
	{

		// In play mode the component disables itself on the first Update, so the line drawing
		// below runs only in the editor.
		if (Application.isPlaying)
		{
			enabled = false;
		}
        if (!Application.isPlaying)
        {
            foreach (Waypoint2 waypoint in neighbors)
            {
                if (waypoint == null) { Debug.LogWarning(gameObject.name + " has neighbour \"null\""); continue; }
                Debug.DrawLine(transform.position, waypoint.transform.position, Color.red);
            }
        }
	}

    public void OnCleaningStart()
    {
		// Status stays cleaning until OnCleaningEnd resets it to default. The emitter is set to
		// emit between 1 and MAX_ZAVAL_DUST_EMITtER particles.
		status = WPStatuses.cleaning;
		if (dust != null)
		{
			ParticleEmitter particleEmitter = dust.GetComponent<ParticleEmitter>();
			if (particleEmitter != null)
			{
				particleEmitter.minEmission = 1f;
				particleEmitter.maxEmission = MAX_ZAVAL_DUST_EMITtER;
			}
			else
			{
				Debug.LogWarning("Zaval \"" + gameObject.name + "\" Dust particle system has no particle emitter");
			}
		}
		else
		{
			Debug.LogWarning("Zaval \"" + gameObject.name + "\" has no Dust particle system");
		}
    }
    public void OnCleaningEnd()
    {
        if (forPeskohod) { name = "freeWP"; }
		status = WPStatuses.defaultStatus;
		if (dust)
		{
			dust.gameObject.layer = 0;
		}
        if(!isDirt) 
        {			
			// Layer 8 is applied to this object and all its children.
			CommonActs.SetLayerRecursively(gameObject, 8);
			if (!transform.parent.GetComponent<WPContainer>().isMaze) { // на время заваливания генерация пакетов не запущена
				oreChunkBag.MakeBag();
			}
            isBlock = false;
        }
        else
        {
            // Every child except the Dirt sprite object is destroyed. If no Dirt component is
            // found, all children are destroyed.
            isBlock = false;
            isDirt = false;
            Dirt dirt = GetComponent<Dirt>();
            if (dirt == null)
            {
                Debug.LogError("dirt not found");
            }
            // Destroy takes effect only at the end of the frame, so GetChildCount and the indices
            // stay stable during this loop.
            for (int i = 0; i < transform.GetChildCount(); i++)
            {
                GameObject childGO = transform.GetChild(i).gameObject;
                if (dirt == null || childGO != dirt.spriteObj)
                {
                    Destroy(childGO);
                }
            }
            Destroy(dirt);
            Destroy(GetComponent<DefHighlight>());
        }

		if (dust != null)
		{
			ParticleEmitter particleEmitter = dust.GetComponent<ParticleEmitter>();
			if (particleEmitter != null)
			{
				// Zero emission stops new dust while letting the existing particles finish.
				particleEmitter.minEmission = 0f;
				particleEmitter.maxEmission = 0f;
			}
		}
    }
    /*
     *  use if you wish to insert waypoint between game objects three-way
     */
    public GameObject InsertWP(GameObject secondWPO)
    {
        Vector3 startPos = transform.position;
        Vector3 endPos = secondWPO.transform.position;

        // The new node sits midway in X and Z but keeps this node's Y. For example, (0,5,0) and
        // (10,0,20) give (5,5,10).
        Vector3 position = new Vector3(startPos.x + (endPos.x -startPos.x) / 2, startPos.y, startPos.z + (endPos.z - startPos.z) / 2);
        Waypoint2 secondWP = secondWPO.GetComponent<Waypoint2>();
        BackPane backP = FindObjectOfType(typeof(BackPane)) as BackPane;
        GameObject newWPO = Instantiate(backP.wp, position, transform.rotation) as GameObject;
        WPContainer wpContainer = transform.parent.GetComponent<WPContainer>();
        // The counter is incremented before it is read, so the new node is named with the updated
        // count.
        wpContainer.OnWPAdded();
        int wpCount = wpContainer.WPCount;
        string number = wpCount.ToString();
        // A count of 7 gives "wp007" and 42 gives "wp042". A count of 1234 is left unpadded as
        // "wp1234".
        if (number.Length == 1)
        {
            number = "00" + number;
        }
        else if (number.Length == 2)
        {
            number = "0" + number;
        }
        newWPO.name = newNodeName + number;
        newWPO.transform.parent = transform.parent;
        Waypoint2 newWP = newWPO.GetComponent<Waypoint2>();
        // The prefab's copied neighbor list is cleared so the new node links only to the two
        // endpoints.
        newWP.neighbors.Clear();
        newWP.neighbors.Add(this);
        newWP.neighbors.Add(secondWP);
        // delete old links
        removeNeighbor(this, secondWP);
        removeNeighbor(secondWP, this);
        // and make new ones
        neighbors.Add(newWP);
        secondWP.neighbors.Add(newWP);
        return newWPO;
    }
    /*
     *  AddWP(string side)
     */
    public GameObject AddWP(string side)
    {
        BackPane backP = FindObjectOfType(typeof(BackPane)) as BackPane;
        // The instance starts at the prefab's position. An unrecognized side string leaves it
        // there, but the node is still named and linked.
        GameObject newWPO = Instantiate(backP.wp) as GameObject;
		if (transform.parent)
		{
			newWPO.transform.parent = transform.parent;
		}
        switch (side)
        {
            case "right":
                newWPO.transform.position = transform.position + Vector3.right * addOffset;
                break;
            case "left":
                newWPO.transform.position = transform.position + Vector3.right * addOffset * -1;
                break;
            case "top":
                newWPO.transform.position = transform.position + Vector3.forward * addOffset;
                break;
            case "bottom":
                newWPO.transform.position = transform.position + Vector3.forward * addOffset * -1;
                break;
        }
        // Copy the size of the current waypoint
        newWPO.transform.localScale = transform.localScale;
        // count all WP and name the new one
        Transform waypointsContainerTransform = this.transform.parent;
        WPContainer wpContainer = waypointsContainerTransform.GetComponent<WPContainer>();
        wpContainer.OnWPAdded();
        int wpCount = wpContainer.WPCount;
        string number = wpCount.ToString();
        if (number.Length == 1)
        {
            number = "00" + number;
        }
        else if (number.Length == 2)
        {
            number = "0" + number;
        }
        newWPO.name = newNodeName + number;
        // add new WP and current WP as neighbors to each other
        Waypoint2 newNode = newWPO.GetComponent<Waypoint2>();
        // This local list shadows the field. The new node gets a fresh list holding only this
        // node, while this node's own list gains the new one.
        List<Waypoint2> neighbors = new List<Waypoint2>();
        neighbors.Add(this);
        newNode.neighbors = neighbors;
        this.neighbors.Add(newNode);
        return newWPO;
    }
    /*
     *  DeleteWP(List<Waypoint2> waypoints, Waypoint2 WPToDel)
     *  delete given WP
     */
    private void DeleteWP(List<Waypoint2> waypoints, Waypoint2 WPToDel)
    {
        // Nulls are skipped and only the first match is removed. The break is required because
        // RemoveAt would invalidate the foreach enumerator.
        int currentIndex = 0;
        foreach (Waypoint2 wp in waypoints)
        {
            if (wp != null && wp == WPToDel)
            {
                waypoints.RemoveAt(currentIndex);
                break;
            }
            currentIndex++;
        }
    }
    /*
     *  OnDestroy()
     *  should iterate over all waypoints and remove deleted one from WP neighbors lists
     */
    void OnDestroy()
    {
        // Removing this node from each neighbor's list keeps links mutual after deletion.
        foreach (Waypoint2 wp in neighbors)
        {
			if (wp != null)
			{
				DeleteWP(wp.neighbors, this);
			}
        }
    }
    public void SetStatus(WPStatuses newStatus)
    {
		if (wpSphere == null)
		{
			Debug.LogWarning("no sphere for obj " + name);
		}
        // The three edit*Variant statuses paint the sphere red, default paints it blue, and the
        // two bonus statuses use their own materials. Blocks keep their material. Any other status
        // is only stored.
        switch (newStatus)
        {
            case WPStatuses.editInsertVariant:
                status = WPStatuses.editInsertVariant;
                if (!isBlock) { wpSphere.renderer.material = redWPMat; }
                break;
            case WPStatuses.editLinkVariant:
                status = WPStatuses.editLinkVariant;
                if (!isBlock) { wpSphere.renderer.material = redWPMat; }
                break;
            case WPStatuses.editUnlinkVariant:
                status = WPStatuses.editUnlinkVariant;
                if (!isBlock) { wpSphere.renderer.material = redWPMat; }
                break;
            case WPStatuses.defaultStatus:
                status = WPStatuses.defaultStatus;
                if (!isBlock &&  wpSphere.renderer && wpSphere.renderer.material) { wpSphere.renderer.material = blueWPMat; }
                break;
            case WPStatuses.isBrokenBuilding:
                status = WPStatuses.isBrokenBuilding;
                break;
			case WPStatuses.withBonusBox:
				if (!isBlock &&  wpSphere.renderer && wpSphere.renderer.material) { wpSphere.renderer.material = bonusBoxWPMAt; }
                status = WPStatuses.withBonusBox;
                break;
			case WPStatuses.withStaticBonusBox:
				if (!isBlock &&  wpSphere.renderer && wpSphere.renderer.material) { wpSphere.renderer.material = staticBonusBoxWPMat; }
                status = WPStatuses.withStaticBonusBox;
                break;
            default:
                status = newStatus;
                break;
        }
    }

    public void SetStatusAround(float maxDistance, WPStatuses status)
    {
        // The container is looked for on the parent. If the parent holds a DeliveriesManager
        // instead, the container is taken from that manager's parent.
        Transform wpContainerTransform = transform.parent;
        WPContainer wpContainer = wpContainerTransform.GetComponent<WPContainer>();
        if (wpContainer == null) 
        { 
            DeliveriesManager manager = transform.parent.GetComponent<DeliveriesManager>();
            if (manager != null)
            {
                wpContainerTransform = manager.transform.parent;
            }
        }
        wpContainer = wpContainerTransform.GetComponent<WPContainer>();
        foreach (var wp in wpContainer.AllWaypoints)
        {
            float distance = Vector3.Distance(wp.transform.position, transform.position);
            // The bound is inclusive, and this node itself is at distance 0, so it is always
            // included. With maxDistance 10, nodes at 10 and 0 are updated but a node at 10.1 is
            // not.
            if (distance <= maxDistance)
            {
                wp.SetStatus(status);
            }
        }
    }
    public void SetStatusAround(float maxDistance, WPStatuses status, WPStatuses ifStatus)
    {
        // Works like the overload above, but the container may also sit above a Watermill parent.
        // Only nodes currently in ifStatus are changed.
        Transform wpContainerTransform = transform.parent;
        WPContainer wpContainer = wpContainerTransform.GetComponent<WPContainer>();
        if (wpContainer == null)
        {
            DeliveriesManager dManager = transform.parent.GetComponent<DeliveriesManager>();
            Watermill wManager = transform.parent.GetComponent<Watermill>();
            if (dManager != null)
            {
                wpContainerTransform = dManager.transform.parent;
            }
            else if(wManager != null)
            {
                wpContainerTransform = wManager.transform.parent;
            }
        }
        wpContainer = wpContainerTransform.GetComponent<WPContainer>();
        foreach (var wp in wpContainer.AllWaypoints)
        {
            float distance = Vector3.Distance(wp.transform.position, transform.position);
            if (distance <= maxDistance && wp.status == ifStatus)
            {
                wp.SetStatus(status);
            }
        }
    }

    /// <summary>
    /// Removes the link in one direction only, so callers make a second call with the arguments
    /// swapped, as InsertWP does.
    /// </summary>
    public static void removeNeighbor(Waypoint2 WPToDelFrom, Waypoint2 neighborToDel)
    {
        int currentIndex = 0;
        foreach (Waypoint2 wp in WPToDelFrom.neighbors)
        {
            if (wp == neighborToDel)
            {
                WPToDelFrom.neighbors.RemoveAt(currentIndex);
                break;
            }
            currentIndex++;
        }
    }

    public bool isInNeighbor(Waypoint2 wp)
    {
        // Uses a linear search, so the cost grows with the number of neighbors.
        bool isIn = false;
        foreach(var waypoint2 in neighbors)
        {
            if (wp == waypoint2)
            {
                isIn = true;
                break;
            }
        }        
        return isIn;
    }

	private void PickedUp()
	{
        // Moves the ore bag and its children to layer 8.
        if (oreChunkBag != null)
        {
            CommonActs.SetLayerRecursively(oreChunkBag.gameObject, 8);
        }
	}
	/// <summary>
	/// Upper bound for dust emission during cleaning.
	/// </summary>
	private const int MAX_ZAVAL_DUST_EMITtER = 3;
}
