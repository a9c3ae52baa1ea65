/*
 * Static helpers for a Unity scene built on Waypoint2 graphs. They cover A* route search over each
 * waypoint's neighbors list, path reconstruction and length measurement, and upward or downward
 * hierarchy searches for LevelManager, WPContainer and Baza components. They also pick the
 * character with the shortest route to a waypoint, place an info panel, and read id/text pairs
 * from XML. The two search methods share one loop and differ only in how they price a neighbor;
 * both finish through reconstructWay, which follows cameFrom links kept in the closed list.
 * GetNearestCharacter runs makeWay once per candidate and scores each result with GetWayDist,
 * while InstantiateInfoPan keeps the static infopan field so each new panel destroys the one made
 * before it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Collections;

public class CommonActs : MonoBehaviour {

    /// <summary>
    /// One search record: costStart is the summed route distance from the start, costEnd the
    /// straight-line distance to the target, and cost their sum, which decides the next record to
    /// expand; the start record's cameFrom equals its own wp, and reconstructWay uses that to know
    /// where the route begins.
    /// </summary>
    public struct AStarList
    {
        public Waypoint2 wp;
        public Waypoint2 cameFrom;
        public float cost;
        public float costStart;
        public float costEnd;
    }
    /// <summary>
    /// Last panel made by InstantiateInfoPan, shared by every call.
    /// </summary>
    static GameObject infopan;

    /// <summary>
    /// Depth first over the whole subtree, so obj and every descendant end on newLayer; a null obj
    /// just returns.
    /// </summary>
    public static void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (obj == null)
        {
            return;
        }
        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    /// <summary>
    /// Keeps overwriting resultID, so with duplicates the last match wins, and a waypoint not in
    /// the list also yields 0, the same as a match at index 0.
    /// </summary>
    static int GetWPIndex(Waypoint2 searchWP, List<Waypoint2> waypoints)
    {
        int resultID = 0;
        for (int index = 0; index < waypoints.Count; index++)
        {
            Waypoint2 wp = waypoints[index];
            if(wp == searchWP)
            {
                resultID = index;
            }
        }
        return resultID;
    }

    //A* some way
    public static List<Waypoint2> makeWay(Waypoint2 startWP, Waypoint2 targetWP)
    {
        // Callers get three different outcomes: an empty list for a null argument, null when no
        // route exists, and a one-element list when start equals target.
        List<Waypoint2> way = new List<Waypoint2>();

        if(startWP == null)
        {
            Debug.LogError("startWP is null");
            return way;
        }

        if(targetWP == null)
        {
            Debug.LogError("targetWP is null");
            return way;
        }

        // Climbs the parents of the start waypoint, then those of the target, for a WPContainer; a
        // miss is only logged and the search still runs.
        WPContainer wpCont = GetWPCont(startWP);
        if(wpCont == null)
        {
            wpCont = GetWPCont(targetWP);
        }

        if (wpCont == null)
        {
            Debug.LogError("cannot find WPContainer");
            
        }

        List<Waypoint2> result = new List<Waypoint2>();

        //trivial case
        if (startWP == targetWP)
        {
            result.Clear();
            result.Add(startWP);
            return result;
        }

        List<AStarList> openWPList = new List<AStarList>();
        List<AStarList> closedWPList = new List<AStarList>();

        //start astar
        AStarList startPoint = new AStarList();
        startPoint.wp = startWP;
        startPoint.cameFrom = startWP;
        startPoint.costStart = 0;//path length from beginning
        // Straight-line estimate; with start at (0,0,0) and target at (3,4,0) this is 5, and cost
        // is also 5 because costStart is 0.
        startPoint.costEnd = Vector3.Distance(startWP.transform.position, targetWP.transform.position);//length to target
        startPoint.cost = startPoint.costEnd;
        openWPList.Add(startPoint);

        bool wayFound = false;
        // Each pass expands exactly one record; the loop ends when the target is taken from the
        // open list, or returns null once nothing is left to expand.
        while (!wayFound)
        {
            if (openWPList.Count == 0)
            {
                Debug.LogError("Can't find the way between " + startWP.name + " and " + targetWP.name + " :( ");
                return null;
            }

            //find the cheapest path
            AStarList cursor = openWPList[0];
            int cursorID = 0;
            // Linear scan for the lowest cost; the strict comparison keeps the earliest entry
            // among ties.
            for (int index = 0; index < openWPList.Count; index++)
            {
                if (openWPList[index].cost < cursor.cost)
                {
                    cursor = openWPList[index];
                    cursorID = index;
                }
            }

            AStarList current = cursor;
            int currentID = cursorID;

            //remove it from open list and add to closed list
            closedWPList.Add(current);
            // Every expanded record lands in the closed list, which is the only place
            // reconstructWay looks for predecessors.
            openWPList.RemoveAt(currentID);

            //if current is a target - reconstruct way
            if (current.wp == targetWP)
            {
                result = reconstructWay(closedWPList, current);
                wayFound = true;
            }
            else
            {
                //loop through all neightbor nodes
                foreach (Waypoint2 wp in current.wp.neighbors)
                {
                    AStarList nextAStarPoint = new AStarList();
                    // A neighbor already in either list is skipped outright, so each waypoint gets
                    // at most one record and keeps the cost of the first route that reached it.
                    bool hasClosedOfSameWP = false;
                    foreach (AStarList node in closedWPList)
                    {
                        if (node.wp == wp)
                        {
                            hasClosedOfSameWP = true;
                            break;
                        }
                    }

                    bool hasOpenOfSameWP = false;
                    foreach (AStarList node in openWPList)
                    {
                        if (node.wp == wp)
                        {
                            hasOpenOfSameWP = true;
                            break;
                        }
                    }

                    if (!hasClosedOfSameWP && !hasOpenOfSameWP)
                    {
                        nextAStarPoint.wp = wp;

                        // Blocked, dirty or occupied waypoints get a flat 100000 instead of a
                        // running sum: with current.costStart 12 and a clear neighbor 3 away the
                        // value is 15, but a blocked one gets 100000, so such waypoints are taken
                        // only when nothing cheaper is open.
                        if (wp.isBlock || wp.currentSandWalker || wp.isDirt)
                        {
                            nextAStarPoint.costStart = 100000;
                        }
                        else
                        {
                            nextAStarPoint.costStart = current.costStart + Vector3.Distance(current.wp.transform.position, nextAStarPoint.wp.transform.position);
                        }

                        nextAStarPoint.costEnd = Vector3.Distance(nextAStarPoint.wp.transform.position, targetWP.transform.position);
                        nextAStarPoint.cost = nextAStarPoint.costStart + nextAStarPoint.costEnd;
                        // This link is what reconstructWay follows back to the start.
                        nextAStarPoint.cameFrom = current.wp;

                        openWPList.Add(nextAStarPoint);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Starts at the parent, not at wp itself, and stops at the first WPContainer or after the
    /// root; returns null when no ancestor has one.
    /// </summary>
    static WPContainer GetWPCont(Waypoint2 wp)
    {
        Transform obj = wp.transform.parent;
        WPContainer wpCont = null;
        while (wpCont == null && obj != null)
        {
            wpCont = obj.GetComponent<WPContainer>();
            obj = obj.transform.parent;
        }

        return wpCont;
    }

    /// <summary>
    /// Same search and same empty, null and one-element results as makeWay, without the container
    /// lookup, and with a different neighbor price based on forPeskohod.
    /// </summary>
    public static List<Waypoint2> makeWayForPeskohod(Waypoint2 startWP, Waypoint2 targetWP)
    {
        List<Waypoint2> way = new List<Waypoint2>();

        if (startWP == null)
        {
            Debug.LogError("startWP is null");
            return way;
        }

        if (targetWP == null)
        {
            Debug.LogError("targetWP is null");
            return way;
        }

        List<Waypoint2> result = new List<Waypoint2>();

        //trivial case
        if (startWP == targetWP)
        {
            result.Clear();
            result.Add(startWP);
            return result;
        }

        List<AStarList> openWPList = new List<AStarList>();
        List<AStarList> closedWPList = new List<AStarList>();

        //start astar
        AStarList startPoint = new AStarList();
        startPoint.wp = startWP;
        startPoint.cameFrom = startWP;
        startPoint.costStart = 0;//path length from beginning
        startPoint.costEnd = Vector3.Distance(startWP.transform.position, targetWP.transform.position);//length to target
        startPoint.cost = startPoint.costEnd;
        openWPList.Add(startPoint);

        bool wayFound = false;
        while (!wayFound)
        {
            if (openWPList.Count == 0)
            {
                Debug.LogError("Can't find the way between " + startWP.name + " and " + targetWP.name + " :( ");
                return null;
            }

            //find the cheapest path
            AStarList cursor = openWPList[0];
            int cursorID = 0;
            for (int index = 0; index < openWPList.Count; index++)
            {
                if (openWPList[index].cost < cursor.cost)
                {
                    cursor = openWPList[index];
                    cursorID = index;
                }
            }

            AStarList current = cursor;
            int currentID = cursorID;

            //remove it from open list and add to closed list
            closedWPList.Add(current);
            openWPList.RemoveAt(currentID);

            //if current is a target - reconstruct way
            if (current.wp == targetWP)
            {
                result = reconstructWay(closedWPList, current);
                wayFound = true;
            }
            else
            {
                //loop through all neightbor nodes
                foreach (Waypoint2 wp in current.wp.neighbors)
                {
                    AStarList nextAStarPoint = new AStarList();
                    bool hasClosedOfSameWP = false;
                    foreach (AStarList node in closedWPList)
                    {
                        if (node.wp == wp)
                        {
                            hasClosedOfSameWP = true;
                            break;
                        }
                    }

                    bool hasOpenOfSameWP = false;
                    foreach (AStarList node in openWPList)
                    {
                        if (node.wp == wp)
                        {
                            hasOpenOfSameWP = true;
                            break;
                        }
                    }

                    if (!hasClosedOfSameWP && !hasOpenOfSameWP)
                    {
                        nextAStarPoint.wp = wp;

                        if (!wp.forPeskohod)
                        {
                            // Adding costEnd or further distances to float.MaxValue rounds back to
                            // float.MaxValue, so these records and anything reached through them
                            // tie at that cost and are expanded only while no finite-cost record
                            // is open.
                            nextAStarPoint.costStart = float.MaxValue;
                        }
                        else
                        {
                            nextAStarPoint.costStart = current.costStart + Vector3.Distance(current.wp.transform.position, nextAStarPoint.wp.transform.position);
                        }

                        nextAStarPoint.costEnd = Vector3.Distance(nextAStarPoint.wp.transform.position, targetWP.transform.position);
                        nextAStarPoint.cost = nextAStarPoint.costStart + nextAStarPoint.costEnd;
                        nextAStarPoint.cameFrom = current.wp;

                        openWPList.Add(nextAStarPoint);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Starting from the target record, repeatedly scans the closed list for the record whose wp is
    /// the current cameFrom and appends it, stopping after the start record, whose cameFrom is
    /// itself. For A to B to C it builds [C, B, A], then reverses to [A, B, C].
    /// </summary>
    static List<Waypoint2> reconstructWay(List<AStarList> closedWPList, AStarList targetWPEntry)
    {
        List<Waypoint2> way = new List<Waypoint2>();
        way.Add(targetWPEntry.wp);
        bool done = false;
        AStarList buf = targetWPEntry;
        while (!done)
        {
            foreach (AStarList node in closedWPList)
            {
                if (node.wp == buf.cameFrom)
                {
                    buf = node;
                    way.Add(buf.wp);
                    if (node.wp == node.cameFrom)
                        done = true;
                }
            }
        }
        way.Reverse();
        return way;
    }

    /// <summary>
    /// New list holding the same Waypoint2 references, so reordering or shortening the copy leaves
    /// the original list unchanged.
    /// </summary>
    public static List<Waypoint2> CopyWPList(List<Waypoint2> origWPList)
    {
        List<Waypoint2> retWPList = new List<Waypoint2>();
        foreach (Waypoint2 wp in origWPList)
        {
            retWPList.Add(wp);
        }
        return retWPList;
    }

    /// <summary>
    /// Preorder, depth first; the parent itself is not included, and a childless parent gives an
    /// empty list.
    /// </summary>
    public static List<GameObject> getAllChilds(GameObject parent)
    {
        List<GameObject> result = new List<GameObject>();
        foreach (Transform child in parent.transform)
        {
            result.Add(child.gameObject);
            if (child.childCount > 0)
                result.AddRange(getAllChilds(child.gameObject));
        }
        return result;
    }

    /// <summary>
    /// Checks the transform itself first, then each ancestor, returning the nearest LevelManager;
    /// when none is found it returns the last failed lookup, which tests false.
    /// </summary>
    public static LevelManager GetManager(Transform transform)
    {
        LevelManager lm = transform.GetComponent<LevelManager>();
		if(lm)
			return lm;
        while (transform.parent)
        {
            transform = transform.parent.transform;
			lm = transform.GetComponent<LevelManager>();
			if(lm)
				return lm;
        }
		return lm;
    }

    /// <summary>
    /// Convenience overload that starts the upward search at the component's transform.
    /// </summary>
    public static LevelManager GetManager(MonoBehaviour mb)
    {
        return GetManager(mb.transform);
    }

    /// <summary>
    /// Returns go itself when it has a Baza, otherwise the first descendant with one in child
    /// order, searched depth first, otherwise null.
    /// </summary>
    public static GameObject SearchBaseGoRecursively(GameObject go)
    {
        Baza bz = go.gameObject.GetComponent<Baza>();
        if (bz == null)
        {
            foreach (Transform trans in go.transform)
            {
                GameObject childbz = SearchBaseGoRecursively(trans.gameObject);
                if (childbz != null)
                {
                    bz = childbz.GetComponent<Baza>();
                    if (bz != null) return bz.gameObject;
                }
            }
            return null;
        }
        else
            return bz.gameObject;
    }

    /// <summary>
    /// Consumes the argument: it is empty afterwards. Random.Range with int bounds excludes the
    /// upper bound, so each step picks uniformly from the remaining items.
    /// </summary>
    public static List<GameObject> shuffleGOList(List<GameObject> list)
    {
        List<GameObject> newList = new List<GameObject>();
        int nextObj;
        while (list.Count > 0)
        {
            nextObj = Random.Range(0, list.Count);
            newList.Add(list[nextObj]);
            list.RemoveAt(nextObj);
        }
        return newList;
    }

    /// <summary>
    /// Returns the object in listGO with the shortest route to targetWP, plus that route's first
    /// waypoint and length; with no candidate it returns null, startWP null and nearestWayDist
    /// float.MaxValue.
    /// </summary>
    public static GameObject GetNearestCharacter(List<GameObject> listGO, Waypoint2 targetWP, out Waypoint2 startWP, out float nearestWayDist)
    {
        // Looks for the container only on the target's parent and then its grandparent.
        WPContainer wpCont = targetWP.transform.parent.GetComponent<WPContainer>();
        if(wpCont == null)
        {
            wpCont = targetWP.transform.parent.transform.parent.GetComponent<WPContainer>();
        }
        if (wpCont == null)
        {
            Debug.LogError("cannot found WPContainer");
        }

        List<Waypoint2> nearestPathForResult = null;
        nearestWayDist = float.MaxValue;
        GameObject retChar = null;
        startWP = null;

        foreach (GameObject go in listGO)
        {
            Worker wrk = go.GetComponent<Worker>();
            if(wrk!=null && wrk.targetBuildingWP != null)
            {
                HouseStateSwitcher hss = wrk.targetBuildingWP.GetComponent<HouseStateSwitcher>();
                // A worker already headed to this waypoint is skipped when the building there has
                // no HouseStateSwitcher or has orderedConstruction set.
                if(wrk.targetBuildingWP == targetWP && (hss==null || hss.orderedConstruction))
                {
                    continue;
                }
            }
            Waypoint2 closestWPForGO = null;
            float smallestDist = float.MaxValue;
            // The start waypoint is the nearest one in the container by straight distance, whether
            // or not it is reachable.
            foreach (Waypoint2 wp in wpCont.AllWaypoints)
            {
                float dist = Vector3.Distance(wp.transform.position, go.transform.position);
                if (dist < smallestDist)
                {
                    closestWPForGO = wp;
                    smallestDist = dist;
                }
            }

            Waypoint2 startPoint = closestWPForGO;
            if (startPoint == null)
            {
                Debug.LogError("Found waypoint without \"Waypoint2\" component");
            }

            List<Waypoint2> way = makeWay(startPoint, targetWP);
            // An unreachable candidate is skipped, and makeWay has already logged the failure.
            if (way == null)
            {
                continue;
            }
            // Measured before the trimming below, so the length still includes the leg from the
            // dropped first waypoint.
            float dist2 = GetWayDist(way);

            if (way.Count > 1)
            {
                Vector3 heading2points = way[0].transform.position - go.transform.position;
                Vector3 secondHeading = way[1].transform.position - go.transform.position;
                // If the directions from the character to the first and second waypoints differ by
                // more than 50 degrees, the first one lies to the side or behind; a character
                // standing midway between them gives 180 degrees, so the route starts at the
                // second.
                float dif = Vector3.Angle(heading2points, secondHeading);
                if (dif > 50)
                {
                    startPoint = way[1];
                    way.RemoveAt(0);
                }
            }

            // Strict comparison keeps the earliest candidate in list order among equal lengths.
            if (dist2 < nearestWayDist)
            {
                nearestPathForResult = way;
                retChar = go;
                nearestWayDist = dist2;
                startWP = startPoint;
            }
        }
        return retChar;
    }

    /// <summary>
    /// Sum of segment lengths: for (0,0,0), (3,4,0), (3,4,2) it gives 5 + 2 = 7; an empty or
    /// one-element route gives 0.
    /// </summary>
    public static float GetWayDist(List<Waypoint2> someWay)
    {
        float res = 0;
        for (int i = 0; i < someWay.Count - 1; i++)
        {
            res += Vector3.Distance(someWay[i].transform.position, someWay[i + 1].transform.position);
        }
        return res;
    }

    /// <summary>
    /// Collects the route's blocked, dirty, impassable or occupied waypoints, leaving out the final
    /// one; an empty result means none of them lies on the way, and an empty route gives an empty
    /// result.
    /// </summary>
    public static List<Waypoint2> CheckWayIsPassable(List<Waypoint2> way)
    {
        List<Waypoint2> resultWays = new List<Waypoint2>();
        foreach (Waypoint2 wp in way)
        {
            if (wp.isBlock || wp.isDirt || wp.isImpassable || wp.currentSandWalker)
            {
                // Compared by reference, so any occurrence of the final waypoint is left out, not
                // only the last position.
                if (wp != way[way.Count - 1])
                {
                    resultWays.Add(wp);
                }
            }
        }
        return resultWays;
    }

    /// <summary>
    /// Climbs from parentGO itself for a Waypoint2 to find a LevelManager whose infoPanGO prefab is
    /// used; returns null when no Waypoint2 is on that chain.
    /// </summary>
    public static GameObject InstantiateInfoPan(Transform posTransform, GameObject parentGO)
    {
        Waypoint2 neerestWaypoint = null;
        GameObject tmpGO = parentGO;
        while (neerestWaypoint == null && tmpGO != null)
        {
            neerestWaypoint = tmpGO.GetComponent<Waypoint2>();
            if(tmpGO.transform.parent != null)
            {
                tmpGO = tmpGO.transform.parent.gameObject;
            }
            else
            {
                tmpGO = null;
            }
            
        }
        if (neerestWaypoint != null)
        {
            LevelManager manager = GetManager(neerestWaypoint);
            GameObject newInfopanGO = Instantiate(manager.infoPanGO, posTransform.position, Quaternion.identity) as GameObject;
            // Assigning transform.parent keeps the world position set by Instantiate.
            newInfopanGO.transform.parent = parentGO.transform;

            newInfopanGO.transform.Rotate(Vector3.right, 45);

            // Removes the previous panel so the scene keeps only the newest one made here.
            if (infopan != null)
            {
                Destroy(infopan);
            }
            infopan = newInfopanGO;
            return newInfopanGO;
        }
        return null;
    }

    /// <summary>
    /// Maps each id attribute to element text inside the first MenuElements element; returns null
    /// when that element is missing or the file ends before its closing tag.
    /// </summary>
    public static Hashtable ReadMenuElementsNames(string filename)
    {
        using XmlTextReader reader = new XmlTextReader(filename);
        // Without a resolver the reader fetches no external resources such as DTDs.
        reader.XmlResolver = null;
        Hashtable localeItems = new Hashtable();
        // parse the file and display each of the nodes.

        string tempID = null;
        if (reader.ReadToFollowing("MenuElements"))
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Each opening tag replaces tempID, so text belongs to the nearest
                        // preceding element, and an element without id sets it to null.
                        tempID = reader.GetAttribute("id");
                        break;
                    case XmlNodeType.Text:
                        if (tempID != null)
                        {
                            // Hashtable.Add throws on a repeated id; whitespace between tags
                            // arrives as Whitespace nodes, so only real text reaches here.
                            localeItems.Add(tempID, reader.Value);
                        }
                        else
                        {
                            Debug.LogError("null ID found!!");
                        }
                        break;
                    //если тэг заканчивается, то выходим из цикла
                    case XmlNodeType.EndElement:
                        // Only the closing MenuElements tag ends the read; other closing tags pass
                        // through.
                        if (reader.Name.Equals("MenuElements"))
                        {
                            return localeItems;
                        }
                        break;
                }
            }
            Debug.Log("unexpected Eof while reading menu elements names");
        }
        else
        {
            Debug.LogError("Can't find menu elements in xml file");
        }
        return null;
    }
}
