using UnityEngine;

public class AttentionClickDeliveryIcon : AbstractAttentionIcon
{
	private Market market;

	protected override void Start()
	{
		base.Start();
		var parentTransform = transform.parent.gameObject;
		market = parentTransform.GetComponent<Market>();
		while (market == null && parentTransform.transform.parent != null)
		{
			parentTransform = parentTransform.transform.parent.gameObject;
			market = parentTransform.GetComponent<Market>();
		}
	}

	protected override void Update()
	{
		base.Update();

		if (manager.curMode == LevelManager.GameMode.def)
		{
			if (market.NeededDelivery 
				&& !market.showNegativeInfoPan
				&& !market.IsClickDeliveryStarted
				&& !market.highlight.IsSelected)
			{
				gameObject.layer = 0;
			}
			else
			{
				gameObject.layer = 8;
			}
		}

		if(manager.dialog.IsTurtorial && manager.levelNumber != 3)
			gameObject.layer = 8;
	}
}
