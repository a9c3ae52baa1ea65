/*
 * Animates a wheel by cycling its material's texture through frames at fps frames per second.
 */
using UnityEngine;
using System.Collections;

public class WatermillWheel : MonoBehaviour {

	public int fps;
	public Texture[] frames;
	private int frameCounter = 0;
		
	private void Start () 
	{
		StartCoroutine("RotateWheel");
	}
	
	private IEnumerator RotateWheel() 
	{
		// fps 12 gives a delay near 0.083 seconds; frameCounter wraps back to 0 after the last
		// frame.
		float delay = 1.0f/fps;
		int len = frames.Length;        
		while(true)
		{
			yield return new WaitForSeconds(delay);
			frameCounter = (++frameCounter)%len;
			renderer.material.mainTexture = frames[frameCounter];
		}
	}
		
}
