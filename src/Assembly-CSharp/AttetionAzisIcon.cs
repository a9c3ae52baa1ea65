/*
 * In the default game mode, this icon and its first child go to layer 8 while the parent Market's
 * highlight is selected, and to layer 0 otherwise; in other modes the layers are left unchanged.
 */
using UnityEngine;

public class AttetionAzisIcon : AbstractAttentionIcon
{
	private Market market;

	protected override void Start()
	{
		base.Start();
		this.market = this.transform.parent.GetComponent<Market>();
	}

	protected override void Update()
	{
		base.Update();

		if (manager.curMode == LevelManager.GameMode.def)
		{
			if (!market.highlight.IsSelected)
			{
				gameObject.layer = 0;
				transform.GetChild(0).gameObject.layer = 0;
			}
			else
			{
				gameObject.layer = 8;
				transform.GetChild(0).gameObject.layer = 8;
			}
		}
	}
}
