/*
 * Editor-time marker. While not playing, a sphere whose parent carries BrokenDomik,
 * DeliveriesManager, RepairedBridge or BrokenBridge turns transparent when its grandparent has no
 * WPContainer, and shows defaultMat when it has one. In play mode the sphere becomes transparent
 * and the script disables itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WPSphereNested : MonoBehaviour
{

		public Material transparentMat;
		public Material defaultMat;

		void Start ()
		{
				if (Application.isPlaying) {
						renderer.material = transparentMat;
				}
		}


		// Update is called once per frame
		void Update ()
		{
				if (Application.isPlaying) {
						renderer.material = transparentMat;
						enabled = false;
						return;
				}

				BrokenDomik domikScript = transform.parent.GetComponent<BrokenDomik> ();
				DeliveriesManager delManagerScript = transform.parent.GetComponent<DeliveriesManager> ();
				RepairedBridge repBridgeScript = transform.parent.GetComponent<RepairedBridge> ();
				BrokenBridge brokenBridgeScript = transform.parent.GetComponent<BrokenBridge> ();
				if (domikScript || delManagerScript || repBridgeScript || brokenBridgeScript) {
						WPContainer wpCont = transform.parent.transform.parent.GetComponent<WPContainer> ();
						if (wpCont == null) {
								renderer.material = transparentMat;
						} else {
								renderer.material = defaultMat;
						}
				}
		}
}
