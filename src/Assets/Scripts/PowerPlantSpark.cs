using UnityEngine;
public class PowerPlantSpark : MonoBehaviour {
    private PowerPlant plant;
	// Use this for initialization
	void Start () {
        plant = transform.parent.gameObject.GetComponent<PowerPlant>();
        particleSystem.Stop();
	}
	
	// Update is called once per frame
	void Update () {
        if (plant.status == PowerPlant.PowerPlantStatuses.ready)
        {
            particleSystem.Play();
            this.enabled = false;
        }
        else
        {
            particleSystem.Stop();
        }
	}
}
