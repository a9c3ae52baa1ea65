/*
 * Starts a walker along its SimpleObjectMover route once the linked University is built or the
 * Workshop is paid. Setup runs a single time, guarded by startMove: layer reset, weightless
 * Rigidbody, looping sound and route start. After that its animation plays only while the mover is
 * neither arrived nor blocked.
 */
using UnityEngine;

public class TravelingSandwalker : MonoBehaviour
{
	public University movingTriggerBilding;
	public Workshop workshop;
	SimpleObjectMover mover;
	bool startMove = true;
		
	void Start()
	{
		mover = GetComponent<SimpleObjectMover>();
		animation["Take 001"].normalizedSpeed = 1.3f;
	}
	
	void Update()
	{
		// Either trigger is enough; a field left unassigned simply never fires.
		if(movingTriggerBilding && movingTriggerBilding.isBuild || workshop && workshop.payed)
		{
			if(mover)
			{

				if(startMove)//чтобы это делал только 1 раз
				{//в том числе Rigidbody для Песках!
					if(gameObject.layer == 8) CommonActs.SetLayerRecursively(gameObject, 0);//возвращяет обычный слой
					
					startMove = false;
					Rigidbody rbody = GetComponent<Rigidbody>();
					if (!rbody)
					{
						rbody = gameObject.AddComponent("Rigidbody") as Rigidbody;
					}
					rbody.useGravity = false;
					rbody.mass = 70;
					BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Peskohod, true, true);
					mover.GoToDestinationWP ();
				}
				if(!mover.arrived && !mover.blocked)
				{
					if(!animation.isPlaying) animation.Play();
				}
				else animation.Stop ();
			}
		}
	}
}
