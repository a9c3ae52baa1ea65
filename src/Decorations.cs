/*
 * Drives three ambient scene effects every frame: a bird that spawns off one edge of a fixed
 * square after a random delay, rain shown or hidden by moving its object between layers 0 and 8,
 * and lightning bursts that run only while rain is on. The bird is destroyed once it leaves a
 * holder's screen rectangle. Start caches that rectangle, sets the first random delays and
 * configures the rain. Update then either spawns or culls the bird and steps the lightning state
 * machine. That machine keeps its phase in the lightning object's layer and its progress in the
 * private timers and flash counter.
 */
using System.Collections.Generic;
using UnityEngine;

public class Decorations : MonoBehaviour
{
    /// <summary>
    /// DefY and DefZ fix the height and depth of the square that birds spawn around, and the point
    /// each bird first looks at.
    /// </summary>
    private const float DefY = 700f;
    private const float DefZ = -700f;
    /// <summary>
    /// Upper bound for a flash's random z tilt; the integer Random.Range excludes it, so tilts run
    /// from 0 to 39 degrees.
    /// </summary>
    private const int LightningMaxAngle = 40;

    #region vars

    public bool ShowBird = false;
    [System.Serializable]
    public class Bird
    {
        public Animation BirdAnimation;
        public GameObject BirdFlyHolder;
        public float BirdSpeed;
        public float BirdRandomTime;
    }
    public Bird BirdVars;
    public bool ShowRain = false;
    [System.Serializable]
    public class Rain
    {
        public GameObject RainGameObject;
        public ParticleEmitter rainParticleSystem;
		public float rainMaxEmission = 1000f;
		public float rainMinEmission = 250f;
        public float BlackoutAlpha;
        public AudioClip RainAudio;
    }
    public Rain RainVars;
    [System.Serializable]
    public class Lightning
    {
        public GameObject LightningGameObject;
        public float LightningRandomTime;
        public float LightningLifeTime;
        public float BlackoutAlphaVariation;
        public int LightningShowTimes;
    }
    public Lightning LightningVars;


    public bool FixedLightning = false;
	public List<Vector2> FixedLightningPosition = new List<Vector2>();

    public ParticleEmitter[] FireworkEmmiter;
    private ParticleSystem x;
    #endregion

    #region internal vars
    Rect _birdFlyHolderRect;
    Animation _flyingBird;
    float _birdElapsedTime;
    /// <summary>
    /// Flashes shown in the current burst; it goes back to 0 only once it exceeds
    /// LightningShowTimes.
    /// </summary>
    int _lightningShownTimes;
    /// <summary>
    /// Seconds left before the next burst may start; it counts down only while the lightning is
    /// hidden and no burst is running.
    /// </summary>
    float _lightningElapsedTime;
    /// <summary>
    /// Seconds the current flash stays visible.
    /// </summary>
    float _lightningElapsedLifetime;
    /// <summary>
    /// Set from a burst's first flash until the burst ends; it lets follow-up flashes skip the
    /// random wait.
    /// </summary>
    bool _showLightning;
    #endregion

    void Start()
    {
        if (ShowBird)
        {
            // The holder's screen rectangle is computed only once, so moving the holder later does
            // not change where birds are culled.
            _birdFlyHolderRect = new GameObjectToScreenPoint(BirdVars.BirdFlyHolder, 0f).Rectangle;
            _birdElapsedTime = Random.Range(0f, BirdVars.BirdRandomTime);
        }

        if (ShowRain)
        {
			if (RainVars.RainGameObject)
			{
				// Layer 0 shows the rain and the else branch uses layer 8 to hide it, the same
				// convention UpdateLightning uses for the lightning object.
				RainVars.RainGameObject.layer = 0;
				RainVars.RainGameObject.renderer.material.SetFloat("_Alpha", RainVars.BlackoutAlpha);
				BaseAudioSystem.Instance.PlaySound(RainVars.RainAudio, true);
			}
			else
			{
				Debug.LogError("Rain Game Object isn't set! :: " + this);
				// Clearing the flag also stops lightning, because Update calls UpdateLightning
				// only while ShowRain is set, and UpdateLightning reads the rain object's
				// renderer.
				ShowRain = false;
			}

			if (RainVars.rainParticleSystem)
			{
				RainVars.rainParticleSystem.maxEmission = RainVars.rainMaxEmission;
				RainVars.rainParticleSystem.minEmission = RainVars.rainMinEmission;
			}
			else
			{
				Debug.LogError("Rain particle system isn't set! :: " + this);
			}

            // The first lightning wait is drawn only when rain is on; otherwise it stays 0 and is
            // never read.
            _lightningElapsedTime = Random.Range(0f, LightningVars.LightningRandomTime);
        }
        else
        {
			if (RainVars.RainGameObject)
			{
				RainVars.RainGameObject.layer = 8;
			}

			if (RainVars.rainParticleSystem)
			{
                // Zero emission keeps the particles silent when rain is off.
                RainVars.rainParticleSystem.maxEmission = 0f;
                RainVars.rainParticleSystem.minEmission = 0f;
			}
        }
    }


    void OnGUI()
    {
		//Debug to make bird fly
        Event e = Event.current;
        // A double click on the flying bird's screen rectangle turns it 90 degrees of yaw and
        // reapplies the velocity formula from BirdFly, so the bird changes heading mid-flight.
        if (e.isMouse && e.clickCount == 2)
        {
            if (_flyingBird != null)
            {
                GameObjectToScreenPoint gO2SP = new GameObjectToScreenPoint(_flyingBird.gameObject, 10f);

                if (gO2SP.Rectangle.Contains(e.mousePosition))
                {
                    Vector3 FV = _flyingBird.transform.localRotation.eulerAngles;
                    FV.y += 90;
                    _flyingBird.transform.localRotation = Quaternion.Euler(FV);

                    //rotate velocity
                    //collect velocity angle
                    _flyingBird.rigidbody.velocity = new Vector3(BirdVars.BirdSpeed * -_flyingBird.transform.forward.x,
                        BirdVars.BirdSpeed / 2 * -_flyingBird.transform.forward.z,
                        BirdVars.BirdSpeed / 2 * -_flyingBird.transform.forward.z);
                }
            }
        }
    }

    void Update()
    {
        // decoration_bird
        if (ShowBird)
        {
            if (_flyingBird == null)
            {
                BirdFly();
            }
            else
            {
                Rect r2 = new GameObjectToScreenPoint(_flyingBird.gameObject).Rectangle;
                // The bird is destroyed as soon as its rectangle's top-left corner leaves the
                // holder rectangle. The next frames' BirdFly calls then count down the delay drawn
                // when this bird spawned.
                if (!RectangleContains(_birdFlyHolderRect, r2) && _flyingBird != null)
                {
                    Destroy(_flyingBird.gameObject);
                    _flyingBird = null;
                }
            }
        }

        if (ShowRain)
        {
            UpdateLightning();
        }
    }

    
	// DECORATION_LIGHTNING
    void UpdateLightning()
    {
        
        if (LightningVars.LightningGameObject == null)
        {
            return;
        }

        // Example with LightningShowTimes 2: flashes one and two each last 0.2 s. The third flash
        // gets LightningLifeTime because the counter is no longer below 2. The burst then ends
        // after that third flash, so a burst has LightningShowTimes + 1 flashes.
        if (LightningVars.LightningGameObject.layer == 8)// Invisible
        {
            bool canShowMultiple = _lightningShownTimes < LightningVars.LightningShowTimes;

            //if we want to show multiple lightnings
            if (_showLightning && canShowMultiple)
            {
                // A follow-up flash in a running burst fires on the next hidden frame, with no
                // random wait.
                _lightningElapsedTime = 0;
            }

            if (!_showLightning && _lightningElapsedTime > 0)
            {
                _lightningElapsedTime -= Time.deltaTime;
                return;
            }

            // Follow-up flashes last 0.2 s; only the flash for which canShowMultiple is false gets
            // the full LightningLifeTime.
            _lightningElapsedLifetime = canShowMultiple ? 0.2f : LightningVars.LightningLifeTime;

            LightningVars.LightningGameObject.layer = 0;
            _showLightning = true;

            Vector3 locRot = LightningVars.LightningGameObject.transform.localRotation.eulerAngles;
            locRot.z = Random.Range(0, LightningMaxAngle);
            LightningVars.LightningGameObject.transform.localRotation = Quaternion.Euler(locRot);
			LightningVars.LightningGameObject.transform.localScale = new Vector3(1f, Random.Range(1f, 1.5f), 1f);

			// The first flash of a burst is placed at random inside the rain's bounds, inset by
			// the lightning's half-size so it stays inside. x comes from the rain's world min and
			// max, and y from plus or minus the difference of the two half-heights. A non-empty
			// fixed list overrides this random spot.
			if (_lightningShownTimes == 0)
			{
				Vector2 MIN = new Vector2(RainVars.RainGameObject.renderer.bounds.min.x + LightningVars.LightningGameObject.renderer.bounds.extents.x,
				                          RainVars.RainGameObject.renderer.bounds.extents.y - LightningVars.LightningGameObject.renderer.bounds.extents.y);
				
				Vector2 MAX = new Vector2(RainVars.RainGameObject.renderer.bounds.max.x - LightningVars.LightningGameObject.renderer.bounds.extents.x,
				                          - RainVars.RainGameObject.renderer.bounds.extents.y + LightningVars.LightningGameObject.renderer.bounds.extents.y);
				
				Vector2 randomPosition = GetRandomPosition(MIN.x, MIN.y, MAX.x, MAX.y);
				if (FixedLightning && FixedLightningPosition.Count > 0)
				{
					randomPosition = FixedLightningPosition[Random.Range(0, FixedLightningPosition.Count)];
				}
				LightningVars.LightningGameObject.transform.localPosition = new Vector3(randomPosition.x, randomPosition.y, -5f);
			}
			else
			{
				Vector3 currentPosition = LightningVars.LightningGameObject.transform.localPosition;
				// Later flashes in a burst jitter from the previous spot by -5 to 4 units on each
				// axis; the integer range excludes its max.
				currentPosition.x += Random.Range(-5, 5);
				currentPosition.y += Random.Range(-5, 5);

				LightningVars.LightningGameObject.transform.localPosition = currentPosition;
			}
			

            // Raising the rain's alpha by the variation is the flash of light; the hide branch
            // restores the base alpha.
            RainVars.RainGameObject.renderer.material.SetFloat("_Alpha", RainVars.BlackoutAlpha + LightningVars.BlackoutAlphaVariation);
            _lightningShownTimes++;
        }
        else if (LightningVars.LightningGameObject.layer == 0) //Visible
        {
            if (_lightningElapsedLifetime > 0)
            {
                _lightningElapsedLifetime -= Time.deltaTime;
                return;
            }

            // A new wait is drawn on every hide, but while a burst is running the follow-up
            // flashes zero it.
            _lightningElapsedTime = Random.Range(0f, LightningVars.LightningRandomTime);

            LightningVars.LightningGameObject.layer = 8;

            LightningVars.LightningGameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
            LightningVars.LightningGameObject.transform.localScale = new Vector3(1, 1, 1);

            RainVars.RainGameObject.renderer.material.SetFloat("_Alpha", RainVars.BlackoutAlpha);

            //if it's time to hide
            if (_lightningShownTimes > LightningVars.LightningShowTimes)
            {
                // With LightningShowTimes 2, this is reached after the counter becomes 3, which
                // ends the burst and lets the random wait apply again.
                _showLightning = false;
                _lightningShownTimes = 0;
            }
        }
			
    }

	// DECORATION_BIRD
    private void BirdFly()
    {
        // A missing bird prefab turns birds off for good, so the error is logged only once.
        if (BirdVars.BirdAnimation == null)
        {
            Debug.LogError("no bird prefab on this level");
            ShowBird = false;
            return;
        }
		
        if (_birdElapsedTime > 0)
        {
            _birdElapsedTime -= Time.deltaTime;
            return;
        }

        // The next delay is drawn now but counts down only after this bird is destroyed; the +1
        // raises its upper bound.
        _birdElapsedTime = Random.Range(0f, BirdVars.BirdRandomTime+1);
        _flyingBird = Instantiate(BirdVars.BirdAnimation) as Animation;
        _flyingBird.transform.position = GetRandomPosition();
        _flyingBird.wrapMode = WrapMode.Loop;
        // The bird first faces (0, DefY, DefZ). It is then turned by 180 plus 0 to 44 degrees of
        // yaw with pitch zeroed, and its velocity takes x from the reversed forward x and both y
        // and z from half speed along the reversed forward z.
        _flyingBird.transform.LookAt(new Vector3(0, DefY, DefZ));
        _flyingBird.transform.rotation = Quaternion.Euler(0,
            _flyingBird.transform.rotation.eulerAngles.y + 180 + Random.Range(0, 45),
            _flyingBird.transform.rotation.eulerAngles.z);
        //rotate velocity
        //collect velocity angle
        _flyingBird.rigidbody.velocity = new Vector3(BirdVars.BirdSpeed * -_flyingBird.transform.forward.x,
            BirdVars.BirdSpeed / 2 * -_flyingBird.transform.forward.z,
            BirdVars.BirdSpeed / 2 * -_flyingBird.transform.forward.z);
		
    }

	private bool RectangleContains(Rect rect, Rect r)
    {// rect is what surrounds r
        float r1left = rect.x;
        float r1right = rect.x + rect.width;
        float r1top = rect.y;
        float r1bottom = rect.y + rect.height;

        // True only when r's top-left corner lies strictly inside rect; r's size is ignored, and a
        // corner exactly on the border counts as outside.
        return (r.x < r1right) && (r.x > r1left) &&
               (r.y < r1bottom) && (r.y > r1top);
    }
	
	private Vector2 GetRandomPosition(float x0, float y0, float x1, float y1)
    {
        // The float Random.Range includes both ends, so results can sit exactly on either bound.
        return new Vector2(Random.Range(x0, x1), Random.Range(y0, y1));
    }

    private Vector3 GetRandomPosition()
    {
        Vector3 result = new Vector3();
        // The integer range excludes 5, so side is one of the four cases below, each an edge of
        // the spawn square.
        int side = Random.Range(1, 5);
        switch (side)
        {
            // Left edge: y and z share one offset, so they move together; an offset of 100 gives
            // (-700, 900, -500).
            case 1:
                result.x = DefZ;
                int randomOffset = Random.Range(0, 600);
                result.y = DefY + 300 - randomOffset;
                result.z = DefZ + 300 - randomOffset;
                break;
            case 2:
                result.x = DefY;
                int randomOffset2 = Random.Range(0, 600);
                result.y = DefY + 300 - randomOffset2;
                result.z = DefZ + 300 - randomOffset2;
                break;
            // Top edge: y is 1000 and z is -400, with x anywhere from -700 to 699; case 4 is the
            // bottom edge at y 400 and z -1000.
            case 3:
                result.y = DefY + 300;
                result.z = DefZ + 300;
                result.x = Random.Range((int)DefZ, (int)(-DefZ));
                break;
            case 4:
                result.y = DefY - 300;
                result.z = DefZ - 300;
                result.x = Random.Range((int)DefZ, (int)(-DefZ));
                break;
        }

        return result;
    }
}
