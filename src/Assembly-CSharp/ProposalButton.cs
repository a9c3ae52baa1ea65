/*
 * A clickable proposal entry whose grandparent holds the Market. A click hands this proposal to
 * the market, then marks a proposal as chosen.
 */
using UnityEngine;

public class ProposalButton : MonoBehaviour {
	
	public Market.Proposal proposal;
	private Market market;
	
	void Start () {
		market = transform.parent.transform.parent.gameObject.GetComponent<Market>();
	}
	
	void Update () 
	{
	}
	
	void OnMouseDown()
	{
		market.OnProposalChosen(proposal);
		market.proposalIsChosen = true;
	}

}
