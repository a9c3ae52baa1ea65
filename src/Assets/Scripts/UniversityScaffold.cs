/*
 * Reveals and hides scaffold pieces in step with the university's production. The timer advances
 * by frame time times the number of working workers, so more workers move through the pieces
 * faster. Pieces are revealed in order during the first presentOfTimeShowing of baseWorkingTime
 * and hidden in order during the last presentOfTimeHiding. Once the university is built, the
 * pieces and this object are destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UniversityScaffold : MonoBehaviour {
    public University university;
    private float buildingTime;
    private float timer;
    private int currentItemNum;
    public List<GameObject> objectsOfScaffold = new List<GameObject>();
    public float presentOfTimeShowing;
    public float presentOfTimeHiding;
	// Use this for initialization
	void Start () {
        buildingTime = university.baseWorkingTime;
        timer = 0;
        currentItemNum = -1;
        // The inspector values are percentages; Start turns them into fractions once.
        presentOfTimeHiding /= 100;
        presentOfTimeShowing /= 100;
	}
	
	// Update is called once per frame
	void Update () {
        if (university.status == AbstractWorkerAssignableBuilding.Status.production)
        {
            timer += Time.deltaTime * university.workersWorking;
            if (timer <= buildingTime)
            {
                if (timer <= buildingTime * presentOfTimeShowing)
                {
                    // Example: buildingTime 10, showing 0.3 and 4 pieces give timer 2 → round(2 /
                    // 3 * 3) = 2, so piece 2 appears. Only the piece at the current index is
                    // touched, so an index skipped by a long frame stays hidden.
                    int n = Mathf.RoundToInt((timer/(buildingTime * presentOfTimeShowing)) * (objectsOfScaffold.Count - 1));
                    if (n != currentItemNum)
                    {
                        if (objectsOfScaffold.Count > n && n >= 0)
                        {
                            objectsOfScaffold[n].renderer.enabled = true;
                        }
                        currentItemNum = n;
                    }
                }
                else if (timer >= buildingTime - (buildingTime * presentOfTimeHiding))
                {
                    int n = Mathf.RoundToInt((timer - (buildingTime - (buildingTime * presentOfTimeHiding))) / (buildingTime * presentOfTimeHiding) * (objectsOfScaffold.Count - 1));
                    if (n != currentItemNum)
                    {
                        if (objectsOfScaffold.Count > n && n >= 0)
                        {
                            objectsOfScaffold[n].renderer.enabled = false;
                        }
                        currentItemNum = n;
                    }
                }
                else
                {
                    // Resetting between the phases lets the hiding phase count from index 0
                    // without a match with the last shown index.
                    currentItemNum = -1;
                }
            }
        }
        if (university.isBuild)
        {
            foreach (GameObject g in objectsOfScaffold)
            {
                Destroy(g);
                Destroy(gameObject);
            }
        }
	}
}
