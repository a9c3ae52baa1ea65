/*
 * Runs the ore tutorial: dialogs 1 to 6 are triggered by the mine being built, getting workers,
 * storing ore, the ore total entering a range, and the player being able to afford a house. A
 * handler on the Baza proposal event adds up the ore from each chosen proposal the user does not
 * buy, and that total feeds the sell-ore goal. Completion uses three goals checked only in def
 * mode; the ore-earning and repair goals latch, while the sell-ore goal is recomputed each frame.
 */
using System.Collections.Generic;
using UnityEngine;


public class ProvinceLevel02 : AbstractLevel
{

    public Mine mine;

    public Market market;

    public House house1;
    public House house2;
    public House house3;

    public Waypoint2 centralDirt;

    int oreFromMarket = 0;

    bool m1;
    bool m2;
    bool m3;

    bool d1sh = false;
    bool d2sh = false;
    bool d3sh = false;
    bool d4sh = false;
	bool d5sh = false;
	bool d6sh = false;

    protected override void Start()
    {
        manager = GetComponent<LevelManager>();
        baza = manager.BazaGO.GetComponent<Baza>();

        manager.dialog.StartTurtorial();

        manager.dialog.ShowDialog(0);

        // The handler is attached in Start so that sales chosen before the first Update are still
        // counted.
        baza.OnProposalChosenEvent += HandleBazaOnProposalChosenEvent;
        houses.AddRange(baza.Houses);

    }


    private void HandleBazaOnProposalChosenEvent(object sender, Market.Proposal proposal)
    {
        // Only proposals where the user sells count; e.g. two sales of 30 and 50 ore give
        // oreFromMarket = 80.
        if (!proposal.userBuys)
        {
            oreFromMarket += proposal.ore;
        }
    }


    protected override void Update()
    {
        if (mine.isBuild && !d1sh)
        {
            d1sh = true;
            manager.dialog.ShowDialog(1);
        }

        // Advances the dialog state before showing dialog 2, once the mine has at least one
        // worker.
        if (mine.workersWorking > 0 && !d2sh)
        {
            manager.dialog.Next_dialog_state();
            d2sh = true;
            manager.dialog.ShowDialog(2);
        }

		// EndTurtorial runs every frame after d2sh is set while no dialog plays; in that same
		// first frame, dialog 6 also starts once.
		if( d2sh && !manager.dialog.IsDialogPlaying){
			manager.dialog.EndTurtorial();
		}

		if (d2sh && !manager.dialog.IsDialogPlaying && !d6sh )
		{
			d6sh = true;
			manager.dialog.ShowDialog(6);
		}

        if (mine.oreChunksStoring > 0 && !d3sh)
        {
            manager.dialog.EndTurtorial();
            d3sh = true;
            manager.dialog.ShowDialog(3, true);
        }

        // Dialog 5 needs an ore total in the range [100, 500), so 250 qualifies but 500 does not.
        // It also waits until dialog 3 has been shown and has finished.
        if (!manager.dialog.IsDialogPlaying && d3sh && 100 <= baza.oreValue && baza.oreValue < 500 && !d5sh)
        {
            d5sh = true;
            manager.dialog.ShowDialog(5);
        }

        // Dialog 4 prompts building only when house1 is still in its default state, no
        // construction is ordered, and both ore and gold cover the house price. If construction is
        // ordered or the house changes state first, the else branch sets d4sh so the prompt is
        // skipped for good.
        if (!manager.dialog.IsDialogPlaying && house1.status == default(House.HouseStates) && !house1.stateSwitcher.orderedConstruction
            && baza.oreValue >= manager.houseBuildOrePrice
            && baza.goldValue >= manager.houseBuildGoldPrice && d5sh && !d4sh)
        {
            d4sh = true;
            manager.dialog.ShowDialog(4);
        }
        else if (house1.stateSwitcher.orderedConstruction || house1.status != default(House.HouseStates))
        {
            d4sh = true;
        }

        if (manager.curMode == LevelManager.GameMode.def)
        {
            if (!m1) m1 = EarnOre( 0 );
            m2 = MissionSellOre();
            if (!m3) m3 = MissionRepair( 2 , 3, true );

            if (m1 && m2 && m3)
            {
                EndLevel();
            }
        }

        base.Update();
    }

	/// <summary>
	/// Compares the running sold-ore total with the level's target ore and marks the second mission
	/// entry done once it is reached.
	/// </summary>
	private bool MissionSellOre()
	{
		if (oreFromMarket >= manager.levelTargetOre)
		{
            manager.dialog.missions[1].MarkAsDone();
			return true;
		}
		return false;
	}
}
