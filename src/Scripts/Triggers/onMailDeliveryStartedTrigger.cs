/*
 * Each frame, checks this object's DeliveriesManager. Once MailCourierSend is true, it advances
 * the dialog, sets mailDelivered on the manager's ProvinceLevel01 if there is one, and destroys
 * itself so this happens only once.
 */
using UnityEngine;

public class onMailDeliveryStartedTrigger : MonoBehaviour {
	
	private DeliveriesManager dm;
	
	public Dialog dialog;
	
	private LevelManager manager;
	
	void Start() {
		dm = GetComponent<DeliveriesManager>();
		manager = CommonActs.GetManager(this);
	}
	
	void Update() {
		
		if (dm.MailCourierSend) {
			dialog.Next_dialog_state();
			
			ProvinceLevel01 pl = manager.GetComponent<ProvinceLevel01>();
			
			if (pl != null) {
				pl.mailDelivered = true;
			}
			
			Destroy(this);
		}
	}
}
