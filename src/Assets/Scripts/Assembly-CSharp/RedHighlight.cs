/*
 * Blinks a red highlight while visible is set. It plays the Impossible sound once per visible
 * period and then repeats fade and hold phases on the sprite's _Alpha; MakeVisible restarts the
 * blink and MakeInvisible ends it.
 */
using UnityEngine;

public class RedHighlight : AbstractHighlight
{
    public bool visible;
    public float stateStayTime = 0.23f;
    public float stateTransitionTime = 0.11f;
    private float timer;
    private bool staying;
    private bool turningOn = true; // or tunring off
    private bool _soundPlayer;
    public bool smoothBlinking = true;

    protected override void Start()
    {
        base.Start();
        timer = 0.0f;
        if (visible) {
            highlightSprite.gameObject.layer = 0;
        }
    }

    public void Update()
    {
        if (visible) {
            if (!_soundPlayer) {
                BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Impossible, true);
                _soundPlayer = true;
            }
            timer += Time.deltaTime;
            // During a transition the timer is clamped to stateTransitionTime, so the equality
            // test below is met exactly. Alpha runs 1→0 when turningOn and 0→1 otherwise, then the
            // direction flips and a hold of stateStayTime follows, so with the defaults a full
            // blink takes 2 × (0.11 + 0.23) = 0.68 seconds.
            if (!staying) {
                if (timer > stateTransitionTime) {
                    timer = stateTransitionTime;
                }
                float alpha = 0.0f;
                if (turningOn) {
                    alpha = 1 - timer / stateTransitionTime;
                } else {
                    alpha = timer / stateTransitionTime;
                }
                if (highlightSprite != null) {
                    highlightSprite.renderer.material.SetFloat("_Alpha", alpha);
                }
                if (timer == stateTransitionTime) {
                    staying = true;
                    turningOn = turningOn ? false : true;
                    timer = 0;
                }				
            } else if (timer >= stateStayTime) {
                staying = false;
                timer = 0;
            }
        } else {
            _soundPlayer = false;
        }
    }
	
    public override void MakeInvisible()
    {
        base.MakeInvisible();
        visible = false;
    }
	
    public override void MakeVisible()
    {
        // Without smoothBlinking only the layer changes and visible is not set, so Update neither
        // blinks nor plays the sound after this call.
        if (smoothBlinking) {
            visible = true;
            turningOn = true;
            timer = 0;
            if (highlightSprite != null) {
                highlightSprite.gameObject.layer = 0;
                highlightSprite.renderer.material.SetFloat("_Alpha", 1);
            }
        } else {
            highlightSprite.gameObject.layer = 0;
        }
    }

    public override void GetAlert(Observer sourse)
    {
    }
}
