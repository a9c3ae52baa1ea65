/*
 * Keeps a stone and all its children on layer 8 until the parent's Waypoint2 stops blocking. Then
 * it moves them to layer 0, plays its animation, fades the children's transparency from 1 to 0,
 * and destroys the stone.
 */
using UnityEngine;
using System.Collections.Generic;

public class BreakingStone : MonoBehaviour
{

	public float speed;

	private float transparensy;

	private List<GameObject> childs = new List<GameObject>();

	void Start()
	{

		childs.AddRange(CommonActs.getAllChilds(this.gameObject));
		// Start needs a parent holding Waypoint2, or Update fails.
		parent = transform.parent.GetComponent<Waypoint2>();
		gameObject.layer = 8;
		shadow = GameObject.Find("polySurface5");
		foreach (GameObject tempGO in childs)
		{
			tempGO.layer = 8;
		}

	}

	private Waypoint2 parent;
	private float timer;
	private GameObject shadow;

	private bool notStarted = true;

	void Update()
	{
		if (parent.isBlock == false)
		{
			if (notStarted)
			{
				notStarted = false;
				//this layer + childs layer
				gameObject.layer = 0;
				foreach (GameObject tempGO in childs)
				{
					tempGO.layer = 0;
				}
				animation.Play();
				timer = 1;
			}
			else
			{
				// With speed 2, the fade lasts half a second.
				timer -= Time.deltaTime * speed;
				if (timer <= 0)
				{
					Destroy(gameObject);
				}
				else
				{
					foreach (GameObject tempGO in childs)
					{
						tempGO.renderer.material.SetFloat("_Transparency", timer);
					}
				}
			}
		}
	}
}
