/*
 * When clicked while the dialog is playing and no enablingTrigger is set, advances the dialog once
 * and then removes this component.
 */
using UnityEngine;

public class OnClickDialogTrigger : MonoBehaviour {
	
	public Dialog dialog;
	
	public OnClickDialogTrigger enablingTrigger;
	
	private void OnMouseDown() {
		if (dialog != null) {
			if (dialog.IsDialogPlaying) {
				if (enablingTrigger == null) {
					dialog.Next_dialog_state();
					Destroy(this);
				}
			}
		}
	}

}
