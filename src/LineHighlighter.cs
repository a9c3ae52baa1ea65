/*
 * Moves a spawned highlight object along a list of points. Init copies path into a working list
 * and spawns highlightGO at the first point. While the level manager is in waySelect mode, Update
 * steers the object toward the next point and drops each point once it is within distOfTouch.
 * After the last point it starts again from the beginning.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineHighlighter : MonoBehaviour {
	private int curTargetPoint;
	public float speed = 30f;
	public float distOfTouch = 20f;
	
	public GameObject highlightGO;
	private GameObject curHighlightGO;

	public List<Vector3> path = new List<Vector3>();
	private List<Vector3> curPath = new List<Vector3>();

	
	public float dist;
	public bool isEnabled = false;

	private LevelManager manager;
  
	void Start () {
		
	}
	
	void Update () {
		// manager is assigned only in Init, so Init must run before the first Update.
		if (manager.curMode == LevelManager.GameMode.waySelect)
		{
			if (curPath.Count > 0)
			{
				dist = CheckDist();
				if (dist <= distOfTouch)
				{
					if (curPath.Count > 1)
					{
						curPath.RemoveAt(0);
						moveToPoint(curPath[0]);
					}
					else
					{
						Init();
					}
				}
				else
				{
					moveToPoint(curPath[0]);
				}
			}
			else
			{
				Init();
			}
		}
    }
	
	public void Init()
	{
		if (isEnabled)
		{
			if (path.Count > 0)
			{
				Destroy(curHighlightGO);
				curPath.Clear();
				foreach(Vector3 nextVector in path)
				{
					curPath.Add(nextVector);
				}
			}
			
			
			manager = CommonActs.GetManager(this);
			if (curPath.Count > 0)
			{
				curHighlightGO = Instantiate(highlightGO, curPath[0], Quaternion.identity) as GameObject;
			}
		}
		else
		{
			enabled = false;
		}
	}
	
	private void moveToPoint(Vector3 point)
	{
		Vector3 direction = point - curHighlightGO.transform.position;
		// Each frame moves the object by speed * deltaTime of the remaining offset, so it slows as
		// it nears the point; for example, 30 * 0.02 s covers 0.6 of the offset.
		curHighlightGO.transform.Translate(direction * speed * Time.deltaTime);
	}
	
	private float CheckDist()
	{
		return Vector3.Distance(curHighlightGO.transform.position, curPath[0]);
	}
}
