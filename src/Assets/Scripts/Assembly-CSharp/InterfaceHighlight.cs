/*
 * Fades an interface highlight over a given time. Show puts the sprite on layer 0 and eases _Alpha
 * from 1 to 0, and Hide eases it from 0 to 1, then moves the sprite to layer 8; each call clears
 * the other's flag, so the latest call wins.
 */
using UnityEngine;

public class InterfaceHighlight : AbstractHighlight
{
    private bool showing;
    private bool hiding;
    private float timer;
    private float amountOfTime;

    public bool Showing {
        get {
            return showing;
        }
    }

    public override void GetAlert(Observer sourse)
    {
    }

    public void Show(float time)
    {
        MakeVisible();
        timer = time;
        amountOfTime = time;
        hiding = false;
        showing = true;
    }

    public void Hide(float time)
    {
        timer = time;
        amountOfTime = time;
        hiding = true;
        showing = false;
    }

    private void Update()
    {
        if (hiding) {
            // With Hide(0.5), _Alpha is 0 on the first frame and 0.5 after 0.25 seconds; a time of
            // 0 divides 0 by 0.
            highlightSprite.renderer.material.SetFloat("_Alpha", 1.0f - timer / amountOfTime);
            timer -= Time.deltaTime;
            if (timer <= 0) {
                amountOfTime = 0.0f;
                hiding = false;
                MakeInvisible();
            }
        }
        if (showing) {
            highlightSprite.renderer.material.SetFloat("_Alpha", timer / amountOfTime);
            timer -= Time.deltaTime;
            if (timer <= 0) {
                amountOfTime = 0.0f;
                showing = false;
            }
        }
    }
}
