/*
 * Drives the workshop level. The third mission entry starts hidden, and paying for the workroom
 * shows dialog 1 and completes the second goal, which also reveals the third entry and starts
 * courier riding. The food-delivery goal is checked only after the workshop goal; once all three
 * hold, dialog 2 plays and the level ends after it finishes.
 */
using UnityEngine;


public class ProvinceLevel06 : AbstractLevel {

    public Workshop workroom;

    private bool dial2played = false;
    private bool dial3played = false;

    private bool levelEnded = false;

    bool m1;
    bool m2;
    bool m3;

    private int _currentDelivery = 0;


    protected override void Start()
    {
        base.Start();
        manager.dialog.missions[2].MakeInvisible();
    }

    protected override void Update()
    {
        if (workroom.payed && !dial2played)
        {
            dial2played = true;
            manager.dialog.ShowDialog(1);
        }

        // The courier goal is recomputed each frame, so it has to hold in the same frame as the
        // others.
        m1 = HireCouriers( 0 , 4);

        if( !m2) m2 = Mission2();

        if (m2)
        {
            m3 = MissionFoodDelivery(2, 3);
        }

        if (m1 && m2 && m3 && !dial3played)
        {
            dial3played = true;
            manager.dialog.ShowDialog(2);
        }

        // levelEnded keeps EndLevel from running on every frame after dialog 2 finishes.
        if ( !levelEnded && dial3played && !manager.dialog.IsDialogPlaying)
        {
            levelEnded = true;
            EndLevel();
        }

        base.Update();
    }

    bool Mission1()
    {
        if (baza.couriersAvailable + baza.couriersOutside.Count >= 4)
        {
            manager.dialog.missions[0].MarkAsDone();
            return true;
        }
        return false;
    }

	bool Mission2()
	{
		if (workroom.payed)
		{
			// The side effects run only once, guarded by the entry's done state: they grant
			// achievement 0, set courier riding, reset foodDeliveryAmount to 0 on every house in
			// houses, and reveal the third entry.
			if (!manager.dialog.missions[1].IsDone)
			{
				manager.dialog.missions[1].MarkAsDone();

				BasePlayer.Player player = BasePlayer.Instance.ActivePlayer;
				player.GetAchivment(0);

				manager.isCourierRiding = true;

				foreach (House curHouse in houses)
				{
					curHouse.GetComponent<DeliveriesManager>().foodDeliveryAmount = 0;

				}

				manager.dialog.missions[2].MakeVisible();
			}
			return true;
		}
		return false;

	}

    
}
