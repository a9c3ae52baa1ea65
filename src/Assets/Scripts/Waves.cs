/*
 * Lets a particle effect fade out: after Destroy() is called, Update zeroes emission each frame
 * and removes the object once timer has counted down to zero.
 */
using UnityEngine;

public class Waves : MonoBehaviour 
{
    bool destroy = false;
    public float timer = 15.0f;
    
    public void Destroy()
    {
        destroy = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (destroy == true)
        {
            ParticleEmitter pe = GetComponent<ParticleEmitter>();
            pe.maxEmission = 0;
            pe.minEmission = 0;
            timer -= Time.deltaTime;

            if (timer <= 0.0f)
                Destroy(this.gameObject);
        
        }
	
	}




}
