/*
 * Swaps the renderer between its own material and WSMMat. SwitchWSM saves the current material
 * first, so SwitchDefault restores whatever was showing before.
 */
using UnityEngine;

public class MatSwitcher : MonoBehaviour
{
	Material DefMat;
	public Material WSMMat;

	public void Start()
	{
		DefMat = renderer.material;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SwitchDefault()
	{
		renderer.material = DefMat;
	}

	public void SwitchWSM()
	{
		DefMat = renderer.material;
		renderer.material = WSMMat;
	}
}
