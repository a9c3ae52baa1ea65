/*
 * Animates a set of scaffold pieces over the span of one house construction. Update watches the
 * HouseStateSwitcher. On the first frame it reports constructing, Update splits ConstructingTime
 * into three parts: a show phase, a pause and a hide phase. It then starts a coroutine that
 * activates the pieces in list order, swaps the house material for the target state, and
 * deactivates them in the same order. The buildingStarted flag stops a second coroutine from
 * starting until constructing turns false again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scaffold : MonoBehaviour {
    public HouseStateSwitcher stateSwitcher;
    public List<GameObject> objectsOfScaffold;
    public int persentOfTimeToShowAllItems;
    public int persentOfTimeToHideAllItems;
    private float timeBetweenShowingItems;
    private float timeBetweenHidingItems;
    private float timeWaitingBetweenShowAndHide;
    private float buildingTime;
    private float timeSinsStartBuilding;
    private bool buildingStarted;
	// Use this for initialization
	void Start () {
        foreach (GameObject item in objectsOfScaffold)
        {
            item.active = false;
            item.renderer.enabled = true;
        }
        // Both phases are percentages of the same building time, so their sum must leave a
        // non-negative pause. A bad pair is only logged; the timing is still computed from it.
        if (persentOfTimeToShowAllItems + persentOfTimeToHideAllItems > 100)
        {
            Debug.LogError("scaffold showing error! wrong parameters!");
        }
	}
	
	// Update is called once per frame
	void Update () {
        if (stateSwitcher.IsConstructing && !buildingStarted)
        {
            buildingStarted = true;
            buildingTime = stateSwitcher.ConstructingTime;
            // The interval count is one less than the item count. Example: buildingTime 10, show
            // 30% and 4 items give 10 * 0.3 / 3 = 1 second per step. Max keeps a one-item list
            // from dividing by zero.
            timeBetweenShowingItems = (buildingTime * (persentOfTimeToShowAllItems / 100f)) / System.Math.Max(objectsOfScaffold.Count - 1, 1);
            timeBetweenHidingItems = (buildingTime * (persentOfTimeToHideAllItems / 100f)) / System.Math.Max(objectsOfScaffold.Count - 1, 1);
            // This is the time left for the pause with every piece shown. With 10 s, show 30%,
            // hide 20% and 4 items: 10 - 0.667 * 3 - 1 * 3 = 5 s.
            timeWaitingBetweenShowAndHide = buildingTime - (timeBetweenHidingItems * (objectsOfScaffold.Count - 1)) - timeBetweenShowingItems * (objectsOfScaffold.Count - 1);
            StartCoroutine(ShowAndHideItems());
        }
        // Clearing the flag lets the next construction start the animation again; a coroutine that
        // is still running is not stopped here.
        if (!stateSwitcher.IsConstructing && buildingStarted)
        {
            buildingStarted = false;
        }
	}
    IEnumerator ShowAndHideItems()
    {
        // Every item but the last waits one interval after appearing, so the count - 1 intervals
        // fill the show phase exactly and the last item appears without delay.
        for (int i = 0; i < objectsOfScaffold.Count - 1; i++)
        {
            objectsOfScaffold[i].active = true;
            yield return new WaitForSeconds(timeBetweenShowingItems);
        }
        objectsOfScaffold[objectsOfScaffold.Count - 1].active = true;
        yield return new WaitForSeconds(timeWaitingBetweenShowAndHide);
        // The material swap happens while every piece is visible, so the change is covered by the
        // scaffold.
        SwitchSprite();
        for (int i = 0; i < objectsOfScaffold.Count - 1; i++)
        {
            objectsOfScaffold[i].active = false;
            yield return new WaitForSeconds(timeBetweenHidingItems);
        }
        objectsOfScaffold[objectsOfScaffold.Count - 1].active = false;
    }
    void SwitchSprite()
    {
        // Maps the switcher's target state to one of its materials; a state not listed leaves the
        // current material in place.
        switch (stateSwitcher.targetState)
        {
            case House.HouseStates.simple:
                stateSwitcher.spriteObj.renderer.material = stateSwitcher.houseMat;
                break;
            case House.HouseStates.broken:
                stateSwitcher.spriteObj.renderer.material = stateSwitcher.houseBrokenMat;
                break;
            case House.HouseStates.unbuilt:
                stateSwitcher.spriteObj.renderer.material = stateSwitcher.houseBuildAreaMat;
                break;
            case House.HouseStates.waterUpgraded:
                stateSwitcher.spriteObj.renderer.material = stateSwitcher.houseWaterUpgradedMat;
                break;
            case House.HouseStates.elUpgraded:
                stateSwitcher.spriteObj.renderer.material = stateSwitcher.houseElUpgradedMat;
                break;
            case House.HouseStates.fullyUpgraded:
                stateSwitcher.spriteObj.renderer.material = stateSwitcher.houseFullUpgradedMat;
                break;
        }
    }
}
