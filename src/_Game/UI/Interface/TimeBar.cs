using UnityEngine;

public class TimeBar : MonoBehaviour
{
	private LevelManager manager;
	private bool mess = true;
	private bool stoped = false;

	public bool Stop
	{
		get { return stoped; }
		set { stoped = value; }
	}

	private float goalTime;
	private float becomesRedAtPrecent;
	public Texture RedBar;

	public Dialog dialog;

	// Use this for initialization
	void Start()
	{
		manager = CommonActs.GetManager(this);
		goalTime = manager.levelGoalTime * 1.3f;
		becomesRedAtPrecent = manager.barBecomesRedAtPrecent;
		becomesRedAtPrecent /= 100;
	}

	// pause the timer while the application has no focus
	void OnApplicationFocus(bool focus)
	{
		if (focus)
			Stop = false;
		else
			Stop = true;
	}

	// Update is called once per frame
	void Update()
	{
		// to be sure that no more increment was done
		if (manager.curMode == LevelManager.GameMode.levelCompleted)
			return;

		if (manager.curMode == LevelManager.GameMode.dialogPause)
			return;

		if (stoped)
			return;

		manager.levelFinishTime += Time.deltaTime;
		
		transform.localEulerAngles =
				new Vector3
				(Mathf.Acos(Mathf.Clamp(1.0f - (manager.levelFinishTime / goalTime), 0.0f, 1.0f)) * Mathf.Rad2Deg,
				0, 0);

		if (Mathf.Clamp(1.0f - manager.levelFinishTime / goalTime, 0.0f, 1.0f) < becomesRedAtPrecent)
		{
			renderer.material.SetTexture("_MainTex", RedBar);
			if (mess)
			{
				mess = false;
			}
		}
	}
}
