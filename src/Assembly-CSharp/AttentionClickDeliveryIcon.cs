/*
 * Each frame, this icon sits on layer 0 only when its nearest Market ancestor needs a delivery
 * that is not blocked, and on layer 8 otherwise.
 */
using UnityEngine;

public class AttentionClickDeliveryIcon : AbstractAttentionIcon
{
	private Market market;

	protected override void Start()
	{
		base.Start();
		// The search starts at the direct parent, not this object, and stops at the first ancestor
		// holding a Market.
		var parentGO = transform.parent.gameObject;
		market = parentGO.GetComponent<Market>();
		while (market == null && parentGO.transform.parent != null)
		{
			parentGO = parentGO.transform.parent.gameObject;
			market = parentGO.GetComponent<Market>();
		}
	}

	protected override void Update()
	{
		base.Update();

		// Outside def mode the layer keeps whatever value it last had.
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

		// This runs last, so a tutorial dialog forces layer 8 in every level except 3, overriding
		// the check above.
		if(manager.dialog.IsTurtorial && manager.levelNumber != 3)
			gameObject.layer = 8;
	}
}
