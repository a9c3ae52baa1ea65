/*
 * Gives an object a random scale between 0.3 and 0.8 and puts it 8–40 units to one side of its
 * parent, up to 30 up or down. It then orbits the parent about the vertical axis. One random sign
 * picks both the side and the spin direction, and the speed grows with the scale.
 */
using UnityEngine;

public class Scat : MonoBehaviour {
    Transform parent;
    float random;
    int direction;
	// Use this for initialization
	void Start () {
        parent = transform.parent;
        random = Random.Range(0.3f, 0.8f);
        if (Random.Range(0, 100) > 50)
        {
            direction = 1;
        }
        else
        {
            direction = -1;
        }
        gameObject.transform.localScale = new Vector3(random, random, random);
        gameObject.transform.position = new Vector3(parent.position.x - direction * Random.Range(8, 40), parent.position.y + Random.Range(-30, 30), parent.position.z);
	}
	
	// Update is called once per frame
	void Update () {
        gameObject.transform.RotateAround(parent.position, new Vector3(0, direction, 0), Time.deltaTime * 10 * random);
	}
}
