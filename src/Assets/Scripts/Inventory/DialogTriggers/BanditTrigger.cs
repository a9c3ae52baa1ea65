using UnityEngine;

public class BanditTrigger : MonoBehaviour {

	private Thug thug;
	public Dialog dialog;

	// Use this for initialization
	void Start () {
		thug = GetComponent<Thug>();
	}
	
	// Update is called once per frame
	void Update () {
		if (thug.Payed)
		{
			dialog.Next_dialog_state();
			// This destroys only this component, so the dialog advances one state per payment.
			Destroy(this);
		}
	}
}
