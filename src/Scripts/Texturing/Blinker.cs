/*
 * Coroutines that wait delayBeforeBlink seconds, then show one of four interface highlights and
 * hide it again, splitting the given total time by the two percentages. Each blink first calls
 * calcTime, which writes the three shared timing fields. The blink then shows over showingTime,
 * waits out waitingTime and hides over disappearingTime.
 */
using UnityEngine;
using System.Collections;

public class Blinker : MonoBehaviour {
	
	public InterfaceHighlight gold;
	public InterfaceHighlight ore;
	public InterfaceHighlight workers;
	public InterfaceHighlight couriers;
	
	public float precentOfTimeShowing;
	public float precentOfTimeDissapearing;

	private float showingTime;
	private float waitingTime;
	private float disappearingTime;
	
	public float delayBeforeBlink = 0.7f;
	
	void Start () {
		// The two percentages must sum to at most 100, otherwise calcTime produces a negative
		// waitingTime.
		if (precentOfTimeShowing + precentOfTimeDissapearing > 100) {
			Debug.LogError("showind and dissapearing crossing each other");
		}
	}
	
	public IEnumerator BlinkOre(float time) {
		yield return new WaitForSeconds(delayBeforeBlink);
		calcTime(time);
		ore.Show(showingTime);
		yield return new WaitForSeconds(waitingTime);
		ore.Hide(disappearingTime);
	}
	
	public IEnumerator BlinkGold(float time) {
		yield return new WaitForSeconds(delayBeforeBlink);
		calcTime(time);
		gold.Show(showingTime);
		yield return new WaitForSeconds(waitingTime);
		gold.Hide(disappearingTime);
	}
	
	public IEnumerator BlinkWorkers(float time) {
		yield return new WaitForSeconds(delayBeforeBlink);
		calcTime(time);
		workers.Show(showingTime);
		yield return new WaitForSeconds(waitingTime);
		workers.Hide(disappearingTime);
	}
	
	public IEnumerator BlinkCouriers(float time) {
		yield return new WaitForSeconds(delayBeforeBlink);
		calcTime(time);
		couriers.Show(showingTime);
		yield return new WaitForSeconds(waitingTime);
		couriers.Hide(disappearingTime);
	}
	
	private void calcTime(float time) {
		// Example: time 2 with 25 and 25 percent gives 0.5 seconds showing, 0.5 disappearing and 1
		// waiting.
		showingTime = time * (precentOfTimeShowing/100.0f);
		disappearingTime = time * (precentOfTimeDissapearing/100.0f);
		waitingTime = time - (showingTime + disappearingTime);
	}
}
