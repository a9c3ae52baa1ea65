using UnityEngine;

public class MoneyWaver : MonoBehaviour 
{
	//Living time in seconds
	public float lifetime;
	float existing_timer;

	//Precent of time while the money object is disappearing (max = 100; min = 0)
	public int precentOfTimeDisappearing;
	float precent;
	float timeDisappearing;


	// Use this for initialization
	void Start () 
	{
		precent = precentOfTimeDisappearing / 100f;
		timeDisappearing = lifetime * precent;
		existing_timer = lifetime;
	}
	
	// Update is called once per frame
	void Update () 
	{
		existing_timer -= Time.deltaTime;
		if (existing_timer <= 0)
			Destroy(gameObject);
		if (existing_timer <= lifetime * precent)
		{
			timeDisappearing -= Time.deltaTime;
			renderer.material.SetFloat("_Alpha", 1 - timeDisappearing / (lifetime * precent));
		}
	}
}
