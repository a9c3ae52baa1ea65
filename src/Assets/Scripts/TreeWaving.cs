/*
 * Starts the idle animation at a random point within its clip, then disables itself.
 */
using UnityEngine;

public class TreeWaving : MonoBehaviour
{
	public float startTime;

	// Use this for initialization
	void Start () {
		startTime = Random.Range(0, this.animation["idle"].clip.length);
		this.animation["idle"].time = startTime;
		enabled = false;
	}
}
