/*
 * Lets a house on the map pick and build delivery routes. In play mode, Start splits the flat
 * `ways` list into `possibleWays` using the start indices in `wayDivider`. A click in waySelect
 * mode draws one child LineRenderer per possible way. After the mouse is released, Update widens
 * the line nearest the cursor, and a left click on an unblocked way stores it and asks the Baza to
 * send a courier. Status moves between need and served values depending on ServingCourier, and a
 * timer raises a one-off need. ConstructWayStart, redrawConstructedWay and SaveWay, called in that
 * order, build a route through chosen points to the Market and append it to `ways`.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Start and Update also run in the editor, so Start does the way splitting only when
/// Application.isPlaying is true.
/// </summary>
[ExecuteInEditMode]
public class Domik : MonoBehaviour {
    /// <summary>
    /// Update changes this every frame: haveNeed becomes servedNeed and haveNeedOnce becomes
    /// servedNeedOnce while ServingCourier is set, and servedNeedOnce falls back to defaultStatus
    /// once it is cleared.
    /// </summary>
    public DomikStatuses status;
    /// <summary>
    /// Holds the status from before constructWay; SaveWay, or a failed ConstructWayStart, puts it
    /// back.
    /// </summary>
    DomikStatuses prevStatus;
    public int deliveryRate;      //сколько будет выдерживать доставок.
    public int deliveryOnceRate;
    public Courier ServingCourier;  //курьер, который обслуживает домик
    bool isSelected;              //пометка, что строится маршрут с этого дома
    /// <summary>
    /// Set false when the route lines open and true on OnMouseUp, so the same press that opened
    /// them cannot also pick a way.
    /// </summary>
    bool mouseReleased;
    public List<Waypoint2> selectedWay;  //точки по которым выбран маршрут!
    /// <summary>
    /// Sampled only once, in OnWaySelectStart, and not refreshed while the lines stay open.
    /// </summary>
    bool haveFreeCourier;   //флаг свободного курьера
    public Material pathMonsterMat;
    public Material pathZavalMat;
    public Material pathClearMat;
    public GameObject highlightSpriteGO; //объект подсветки - спрайт
    public Baza baza;           //ссылка на базу  - строение на карте
    public LevelManager manager;          //ссылка на менеджер уровня - бизнес-логика игрового уровня
    public Collider backPane;    //плоскость, на которой все лежит

    public HouseStateSwitcher stateSwitcher;  //переключатель состояний, в котором лежит ссылка на точку и объект SPRITE

    public float timeBetweenClickDeliveries;  //какое время должно пройти после выдачи заказа и до появления запроса за загрузкой
    float timerBetweenClickDeliveries;  //счетчик для таймера выше

    public List<Waypoint2> importantPoints;
    public List<Waypoint2> constructedWay;

    /// <summary>
    /// Child line objects are named this prefix plus their index in possibleWays, and
    /// GetClosestLineRenderer finds a line by that name, so the two orders must match.
    /// </summary>
    string LRGameObjectNamePrefix = "line";
    [SerializeField] public List<List<Waypoint2>> possibleWays = new List<List<Waypoint2>>();
    /// <summary>
    /// Every route for this house stored end to end in one list; wayDivider marks where each route
    /// starts.
    /// </summary>
    [SerializeField] public List<Waypoint2> ways = new List<Waypoint2>();
    /// <summary>
    /// Start indices into `ways`, one per route, in ascending order.
    /// </summary>
    public List<int> wayDivider = new List<int>();
    public float LineDefaultWidth = 10;
    public float LineMouseOverWidth = 15;

    public enum DomikStatuses {
        defaultStatus, haveNeed, servedNeed, haveNeedOnce, servedNeedOnce, broken, constructWay
    };

	// Use this for initialization
	void Start () {

        if (Application.isPlaying) {

            if (manager == null) {
                manager = CommonActs.GetManager(this);
            }

            // Baza is always taken from the manager's BazaGO here, whatever was assigned in the
            // inspector.
            baza = manager.BazaGO.GetComponent<Baza>();

            gameObject.layer = 0;

            deliveryRate = manager.defaultDeliveryRate;
            deliveryOnceRate = manager.defaultDeliveryOnceRate;

            if (backPane == null) {
                // The back pane is the raycast target that turns the cursor into a world point in
                // Update.
                backPane = (FindObjectOfType(typeof(BackPane)) as BackPane).collider;
            }

            // Rebuilt from scratch so routes are not added twice.
            possibleWays.Clear();
			//separate possible ways
            for (int l = 0; l < wayDivider.Count; l++) {
                // A route runs from its own start index to one before the next start, and the last
                // route runs to the end of `ways`. For example, with 7 points and wayDivider [0,
                // 4], route 0 is points 0–3 and route 1 is points 4–6.
                int from = wayDivider[l];
                int to = 0;
                if (wayDivider.Count - 1 > l) {
                    to = wayDivider[l + 1] - 1;
                } else {
                    to = ways.Count - 1;
                }
                List<Waypoint2> wpList = new List<Waypoint2>();
                for (int k = from; k <= to; k++) {
                    wpList.Add(ways[k]);
                }
                possibleWays.Add(wpList);
            }

        }



        manager = CommonActs.GetManager(this);
        // This runs in edit mode too and replaces any inspector value with the manager's
        // clickDeliveryTimeBefore.
        timeBetweenClickDeliveries = manager.clickDeliveryTimeBefore;


	}

    void Update() {

        if (manager == null) {
            manager = CommonActs.GetManager(this);
        }

        // If the level has gone back to default mode while this house is selected, the route lines
        // are closed.
        if (manager.curMode == LevelManager.GameMode.def && isSelected) {
            OnWaySelectEnd();
        }
        if (ServingCourier && status == DomikStatuses.haveNeed) {
            status = DomikStatuses.servedNeed;
        }
        if (ServingCourier && status == DomikStatuses.haveNeedOnce) {
            status = DomikStatuses.servedNeedOnce;
        }
        if (!ServingCourier && status == DomikStatuses.servedNeedOnce) {
            status = DomikStatuses.defaultStatus;
        }

        if (isSelected && mouseReleased) {

            // Lines react only if a courier was free when they opened, or one already serves this
            // house.
            if (haveFreeCourier || ServingCourier) {       //если выбранный домик может отправить курьера
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                //сбрасываем ширину всех лайнрендереров на дефолтную
                foreach (Transform chld in transform) {
                    LineRenderer lr = chld.GetComponent<LineRenderer>();
                    if (lr) {
                        lr.SetWidth(LineDefaultWidth, LineDefaultWidth);
                    }
                }
                if (backPane.Raycast(ray, out hit, Mathf.Infinity)) {
                    bool foundLR;
                    Waypoint2 cWP;
                    int wayIndex;
                    LineRenderer clsLR = GetClosestLineRenderer(hit.point, out foundLR, out cWP, out wayIndex);
                    // WayCanBeChosen fails when any point on the way has isBlock set, so such
                    // lines are never widened or selectable.
                    if (foundLR && WayCanBeChosen(wayIndex)) {   //если найдена ближайшая точка
                        clsLR.SetWidth(LineMouseOverWidth, LineMouseOverWidth);  //смотрим, есть ли препятствия на этом маршруте. Если есть, то какой лайнрендерер не трогаем (не выделяем) :(
                    }

                    //если нажата кнопка мыши и курьер т.е. маршрут может быть выбран
                    if (Input.GetMouseButton(0) && foundLR && WayCanBeChosen(wayIndex)) {
                        // The stored list is the same object held in possibleWays, not a copy made
                        // here.
                        selectedWay = possibleWays[wayIndex];
                        // With a courier already serving the house, only selectedWay changes and
                        // no new courier is requested.
                        if (!ServingCourier) {
                            baza.AssignCourierToDomik(GetComponent<Waypoint2>(), selectedWay);  //посылаем сигнал в БАЗУ отправить свободного курьера по этому маршруту
                        }
                        OnWaySelectEnd();
                    } else if (Input.GetMouseButton(0)) {  //если же кликнуто где-то мимо, то проверяем не выбран ли какой-то другой домик, чтобы отменить на нем выбор маршрута
                        foreach (House house in baza.GetDomiks()) {
                            if (house != this) {
                                if (house.highlight.IsSelected) {
                                    OnWaySelectEnd();
                                }
                            }
                        }
                    }

                }
            } else if (isSelected && mouseReleased && Input.GetMouseButton(0)) { //если курьеров нет, то просто закрываем все маршруты с домика.
                OnWaySelectEnd();
            }
        }

        //если домик долго не получал заказов, ему нужно напомнить
        if (timeBetweenClickDeliveries > 0) {
            if (status == DomikStatuses.defaultStatus && timerBetweenClickDeliveries >= timeBetweenClickDeliveries) {
                status = DomikStatuses.haveNeedOnce;
                timerBetweenClickDeliveries = 0;
            } else if (status == DomikStatuses.defaultStatus) {
                timerBetweenClickDeliveries += Time.deltaTime;
            }
        }


    }

    /// <summary>
    /// Only isBlock is checked; isImpassable and isMonster affect just the line colour. wayIndex
    /// must be a valid index into possibleWays.
    /// </summary>
    bool WayCanBeChosen(int wayIndex) {
        List<Waypoint2> wpToChk = possibleWays[wayIndex];
        foreach (Waypoint2 wp in wpToChk) {
            if (wp.isBlock) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Finds the nearest waypoint on each way, then the nearest of those, and returns the child
    /// line for that way. Its outputs default to the house's own waypoint, index 0 and not found.
    /// </summary>
    LineRenderer GetClosestLineRenderer(Vector3 point, out bool foundLR, out Waypoint2 closestWP, out int wayIndex) {
        List<Waypoint2> closestList = new List<Waypoint2>();
        closestWP = GetComponent<Waypoint2>();
        foundLR = false;
        wayIndex = 0;

        if (possibleWays.Count > 0) {
            //Получаем список ближайших точек на каждом пути
            foreach (List<Waypoint2> wpl in possibleWays) {
                float clsDist = float.MaxValue;
                // Every way must hold at least one point, or wpl[0] throws.
                Waypoint2 closestWPInWPL = wpl[0];
                foreach (Waypoint2 wp in wpl) {
                    float curDist = Vector3.Distance(wp.transform.position, point);
                    if (curDist < clsDist) {
                        clsDist = curDist;
                        closestWPInWPL = wp;
                    }
                }
                closestList.Add(closestWPInWPL);
            }
            //выбираем самую-самую
            float globalDist = float.MaxValue;
            closestWP = closestList[0];
            foreach (Waypoint2 wp in closestList) {
                float curDist = Vector3.Distance(wp.transform.position, point);
                if (curDist < globalDist) {
                    globalDist = curDist;
                    closestWP = wp;
                }
            }

			//Определяем какой это путь
			int count = 0;
			int n =-1;
            foreach (Waypoint2 wp in closestList) {
                n++;
                // Compared by reference, so a waypoint shared by several ways matches each of
                // them.
                if (closestWP == wp) {
                    count++;
					wayIndex=n;
                }
            }
            // If the cursor is nearest a point shared by two ways, such as a common first point,
            // the choice is ambiguous and nothing is highlighted.
            if (count > 1) {  //Если найдено несколько таких-то точек на разных путях, то выходим
                foundLR = false;
                return null;
            }

            //определяем собственно linerenderer name
            foundLR = true;
            LineRenderer clsLR=null;
            // The lookup relies on the names given in OnWaySelectStart; if no child matches, clsLR
            // stays null.
            foreach(Transform chld in transform){
                if(chld.gameObject.name == LRGameObjectNamePrefix+wayIndex.ToString()){
                    clsLR=chld.GetComponent<LineRenderer>();
                }
            }
            return clsLR;

        }
        // With no ways, the result is null and foundLR stays false.
        return null;

    }



    /// <summary>
    /// Marks the house selected and creates one child line per possible way, coloured by what lies
    /// on it.
    /// </summary>
    void OnWaySelectStart() {
        OnSelectStart();

        int LRcounter = 0;

        foreach (List<Waypoint2> selWay in possibleWays) {
            GameObject lrGO = new GameObject();
            // Naming by running index keeps each line matched to the same index in possibleWays.
            lrGO.name = LRGameObjectNamePrefix + LRcounter;
            LRcounter++;
            lrGO.transform.parent = transform;

            LineRenderer lineRend = lrGO.AddComponent<LineRenderer>();
            lineRend.SetVertexCount(selWay.Count);
            Debug.Log("succesfully created linerenderer named " + lrGO.name);

            bool monster = false;
            bool impassable = false;
            for (int i = 0; i < selWay.Count; i++) {
                if (selWay[i] == null) {
                    // A null point is logged and left unset; the remaining points are still drawn.
                    Debug.LogError("Domik " + this.name + " has null waypoint at position number " + i + " in way ");
                } else {
                    lineRend.SetPosition(i, selWay[i].transform.position);
                    if (selWay[i].isBlock) {
                        impassable = true;
                    }
                    if (selWay[i].isImpassable) {
                        impassable = true;
                    }
                    if (selWay[i].isMonster) {
                        monster = true;
                    }
                }
            }

            // Blocked or impassable points take priority over monsters when picking the line
            // colour.
            if (impassable) {
                lineRend.material = pathZavalMat;
            } else if (monster) {
                lineRend.material = pathMonsterMat;
            } else {
                lineRend.material = pathClearMat;
            }

            lineRend.SetWidth(LineDefaultWidth, LineDefaultWidth);
        }

        // A free courier counts if the Baza lists a free courier object or reports
        // couriersAvailable above zero.
        if (baza.GetFreeCouriersGOList().Count > 0 || baza.couriersAvailable>0) {
            haveFreeCourier = true;
        } else {
            haveFreeCourier = false;
        }
        mouseReleased = false;

    }



    /// <summary>
    /// Removes every child carrying a LineRenderer, which includes all lines made by
    /// OnWaySelectStart, then drops the selection and its highlight.
    /// </summary>
    void OnWaySelectEnd() {

        foreach (Transform chld in transform) {
            if (chld.gameObject.GetComponent<LineRenderer>()) {
                Destroy(chld.gameObject);
            }
        }

        OnSelectEnd();
    }


    void OnMouseDown() {
        // In waySelect mode a click opens the route lines; in default mode it only selects and
        // highlights the house.
        if (enabled && manager.curMode == LevelManager.GameMode.waySelect) {
            if (!isSelected) {
                OnWaySelectStart();
            }
        } else if (enabled && manager.curMode == LevelManager.GameMode.def) {
            if (!isSelected) {
                OnSelectStart();
            }
        }

    }

    void OnMouseUp() {
		BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true, false);
        // Lets Update start reacting to hover and clicks on the open lines.
        mouseReleased = true;
    }


    void OnMouseOver() {
        // OnMouseExit hides the highlight again unless the house is selected.
        highlightSpriteGO.renderer.enabled = true;
    }

    void OnSelectStart() {
        isSelected = true;
        highlightSpriteGO.renderer.enabled = true;

    }
    void OnSelectEnd() {
        isSelected = false;
        highlightSpriteGO.renderer.enabled = false;
    }

    void OnMouseExit() {
        if (!isSelected) {  //Если кнопка мыши не нажата
            highlightSpriteGO.renderer.enabled = false;  //Отключаем подсветку
        }
    }


    /// <summary>
    /// ServingCourier must be set, since WasFired is called on it. The need goes back to haveNeed
    /// so a new courier can be assigned.
    /// </summary>
    public void FireCourier() {
        selectedWay = new List<Waypoint2>();
        status = DomikStatuses.haveNeed;
        ServingCourier.WasFired();
        ServingCourier = null;
    }


    /// <summary>
    /// Starts building a route in the editor. Every waypoint under the parent WPContainer becomes a
    /// candidate point, this house becomes the start, and the Market is the target. If drawing
    /// fails, such as when no Market exists, the old status is restored and false is returned.
    /// </summary>
    public bool ConstructWayStart() {

        if (manager == null) {
            manager = CommonActs.GetManager(this);
        }

        baza = FindObjectOfType(typeof(Baza)) as Baza;

        WPContainer wC = transform.parent.GetComponent<WPContainer>();
        prevStatus = status;
        status = DomikStatuses.constructWay;
        if (wC) {
            Waypoint2[] waypoints = wC.GetComponentsInChildren<Waypoint2>();
            foreach (Waypoint2 wp in waypoints) {
                wp.SetStatus(Waypoint2.WPStatuses.impPointVar);
            }
            GetComponent<Waypoint2>().SetStatus(Waypoint2.WPStatuses.editWayConstrStart);
        }

        Market m = FindObjectOfType(typeof(Market)) as Market;
        Waypoint2 wpMarket = m ? m.GetComponent<Waypoint2>() : null;
        // Clearing importantPoints makes the first route go straight to the Market.
        importantPoints.Clear();
        constructedWay = new List<Waypoint2>();
        if (!redrawConstructedWay(wpMarket)) {
            status = prevStatus;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Orders importantPoints greedily by path length from makeWay, stitches the segments together,
    /// ends at targetWP, draws the result on this object's own LineRenderer and stores it reversed.
    /// </summary>
    public bool redrawConstructedWay(Waypoint2 targetWP) {
        if (targetWP == null) {
            Debug.LogError("targetWP is null :(");
            return false;
        }
		
		List<Waypoint2> nimpPts = new List<Waypoint2>();
        Waypoint2 curWP1 = GetComponent<Waypoint2>();

        List<Waypoint2> resWay = new List<Waypoint2>();
        if (importantPoints.Count > 0) {
            // Each pass picks the not-yet-ordered point whose path from the current point is
            // shortest, then continues from it. For example, with house H and points A and B, if
            // H→B is shorter than H→A, then B comes first.
            while (importantPoints.Count > nimpPts.Count){
                float shortestDist = float.MaxValue;
                Waypoint2 closestPoint = GetComponent<Waypoint2>();

                foreach (Waypoint2 currentPt in importantPoints) {
                    bool ptAlreadyChs = false;
                    foreach (Waypoint2 chdSW in nimpPts) {
                        if (chdSW == currentPt) {
                            ptAlreadyChs = true;
                        }
                    }
                    if (!ptAlreadyChs) {
                        List<Waypoint2> pathList = CommonActs.makeWay(curWP1, currentPt);
                        float resultDist = 0;
                        Waypoint2 curWp2 = curWP1;
                        if (pathList.Count > 0) {
                            foreach (Waypoint2 curWP3 in pathList) {
                                // Path length is the sum of the straight segment lengths from
                                // curWP1 through every returned point.
                                resultDist += Vector3.Distance(curWp2.transform.position, curWP3.transform.position);
                                curWp2 = curWP3;
                            }
                            if (resultDist < shortestDist) {
                                shortestDist = resultDist;
                                closestPoint = currentPt;
                            }
                        } else {
                            // An empty path counts as unreachable, and the whole redraw stops
                            // without drawing.
                            Debug.LogError("important point " + currentPt.name + " is unreachable :(");
                            return false;
                        }
                    }
                }
                nimpPts.Add(closestPoint);
				curWP1 = closestPoint;
            }

            Waypoint2 startWP = GetComponent<Waypoint2>();
            resWay.Add(startWP);
            foreach (Waypoint2 cWP2 in nimpPts) {
                bool exitFlg = false;
                List<Waypoint2> path = CommonActs.makeWay(startWP, cWP2);
                // The first element of each makeWay result is dropped, treating it as the point
                // where the previous segment ended, so joints appear once.
                foreach (Waypoint2 wp3 in path) {
                    if (!exitFlg) {
                        exitFlg = true;
                    } else {
                        resWay.Add(wp3);
                    }
                }
                startWP = cWP2;
            }

            bool skipFirst = false;
            foreach (Waypoint2 wp4 in CommonActs.makeWay(startWP, targetWP)) {
                if (!skipFirst) {
                    skipFirst = true;
                } else {
                    resWay.Add(wp4);
                }
            }

        } else {
            // Without important points, the route is the direct path from the house to the target.
            resWay = CommonActs.makeWay(GetComponent<Waypoint2>(), targetWP);
        }
        //рисование маршрута
        LineRenderer lineRend = GetComponent<LineRenderer>();
        if (lineRend == null) {
            lineRend = gameObject.AddComponent<LineRenderer>();
        }
        lineRend.SetVertexCount(resWay.Count);
        lineRend.SetWidth(10, 10);
        bool monster = false;
        bool impassable = false;
        for (int i = 0; i < resWay.Count; i++) {
            lineRend.SetPosition(i, resWay[i].transform.position);

            // Unlike OnWaySelectStart, only isBlock, not isImpassable, selects the blocked
            // material here.
            if (resWay[i].isBlock) {
                impassable = true;
            }
            if (resWay[i].isMonster) {
                monster = true;
            }
        }

        if (impassable) {
            lineRend.renderer.material = pathZavalMat;
        } else if (monster) {
            lineRend.renderer.material = pathMonsterMat;
        } else {
            lineRend.renderer.material = pathClearMat;
        }


        constructedWay = resWay;
        // resWay runs from house to target, so the stored route runs from target back to the
        // house. For example, H, A, M is stored as M, A, H.
        constructedWay.Reverse();
		return true;

    }


    /// <summary>
    /// Appends constructedWay to `ways` and records its first index in wayDivider once. For
    /// example, with 5 stored points and a 3-point route, 5 is added and `ways` grows to 8. An
    /// empty route adds nothing.
    /// </summary>
    public void SaveWay() {
        bool wayAlreadyInlcuded = false;
        foreach (Waypoint2 wp in constructedWay) {
            ways.Add(wp);
            if (!wayAlreadyInlcuded) {
                wayDivider.Add(ways.Count - 1);
                wayAlreadyInlcuded = true;
            }
        }
        constructedWay = new List<Waypoint2>();

        LineRenderer lineRend = GetComponent<LineRenderer>();
        // DestroyImmediate is used because this runs in edit mode, where Destroy cannot be used.
        DestroyImmediate(lineRend);

        status = prevStatus;
    }



}
