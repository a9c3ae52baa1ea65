/*
 * Slides the full bar along local z between zPosEmpty and zPosFull to match progress. SetStatus
 * swaps its material between attentionMat and the one cached in Start.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {

	public GameObject full;
	public GameObject empty;
	Material fullMat;
	public Material attentionMat;

	public float zPosEmpty;
	public float zPosFull;
	public float progress;
	private float diff;

	public ProgressBarStatuses status;
	public enum ProgressBarStatuses
	{
		defStatus,
		attention
	}

	// Use this for initialization
	void Start () {
		fullMat = full.renderer.material;

		diff = zPosFull - zPosEmpty;
	}
	
	// Update is called once per frame
	void Update () {
		// Clamps progress to 0..1 and interpolates. For example, zPosEmpty 1, zPosFull 3 and
		// progress 0.25 give 0.25 * 2 + 1 = 1.5.
		float moveIn = Mathf.Clamp(progress, 0f, 1f) * diff + zPosEmpty;
		full.transform.localPosition = new Vector3(full.transform.localPosition.x, full.transform.localPosition.y, moveIn);
	}

	public void SetStatus(ProgressBarStatuses newStatus)
	{
		switch (newStatus)
		{
		case ProgressBarStatuses.attention:
			this.full.renderer.material = this.attentionMat;
			this.status = ProgressBarStatuses.attention;
			break;
		case ProgressBarStatuses.defStatus:
			// fullMat is set in Start, so this branch relies on Start having run.
			this.full.renderer.material = this.fullMat;
			this.status = ProgressBarStatuses.defStatus;
			break;
		}
	}
}
