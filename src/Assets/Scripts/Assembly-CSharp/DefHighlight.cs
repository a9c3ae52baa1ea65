/*
 * Drives a building's highlight sprite each frame through pointed, appearing, pulsing and fading
 * animations. Update chooses among them from the isSelected and isPointed flags and from the
 * shader of the sprite's current material, so swapping materials is how one animation hands over
 * to the next. Mouse events and GetAlert set the flags, and OnMouseEnter, OnMouseExit and
 * OnMouseDown call Notify so subscribers can follow the pointing. Start reads the sprite's scale,
 * so highlightSprite must already be assigned.
 */
using UnityEngine;

public class DefHighlight : AbstractHighlight
{
    public enum States
    {
        Invisible,
        Pointed,
        Appearing,
        Highlighted
    }

    public bool canBeSelected;
    private float defScale;
    public float speed = 3;
    public float appearingSpeed = 7;
    public float pointedAlpha = 0.3f;
    public float maxScale = 1.2f;
    public float pulseCycleTime = 0.6f; // space time between two max sprite scale states
    public Material matScale;
    public Material matAlpha;
    public Material matAppear;
    protected bool isSelected;
    protected bool isPointed;
    protected bool mouseReleased = true;
    private bool isGrowing = true;
    private float growStep;
    private float maxSize;
    private Shader u_tr;
    private Shader u_tr_c;
    protected float highLightStateTimer;
    public float highLightStateMaxTime = 0.5f;

    public bool IsSelected {
        get {
            return isSelected;
        }
    }

    public bool MouseReleased {
        get {
            return mouseReleased;
        }
    }

    public bool IsPointed {
        get {
            return isPointed;
        }
    }

    protected override void Start()
    {
        manager = CommonActs.GetManager(this);
        defScale = highlightSprite.transform.localScale.x;
        maxSize = defScale * maxScale;
        // With defScale 1, maxScale 1.2 and pulseCycleTime 0.6, growStep is 0.2 / 0.6 / 2 ≈ 0.167
        // per second, so each grow or shrink half takes 1.2 seconds.
        growStep = (maxSize - defScale) / pulseCycleTime / 2.0f; // 2.0 is for middle gaps between pulsation cycles
        if (!canBeSelected) {
            pointedAlpha = 0.0f; // don't need transparency
        }
        MakeInvisible();
        // These shaders act as markers: Update compares the current material's shader against them
        // to tell which animation is running.
        u_tr = Shader.Find("Unlit/Transparent+Alpha");
        u_tr_c = Shader.Find("Unlit/TransparentCutout(withmap)");
    }

    protected virtual void ShouldBeUnselected()
    {
        // Deselects on a fresh left click made away from this object, but only after the press
        // that started on it has been released; subscribers are then told.
        if (isSelected && mouseReleased && Input.GetMouseButtonDown(0) && !isPointed) {
            isSelected = false;
            Notify();
        }
    }

    protected virtual void Update()
    {
        ShouldBeUnselected();
        if (manager == null || manager.curMode == LevelManager.GameMode.def) {
            if (isSelected) {
                // A selected sprite whose shader is u_tr (left by pointing or fading) or u_tr_c
                // (matAppear in progress) goes through Appear; once Appear switches to matScale,
                // Pulse takes over.
                if (highlightSprite.renderer.material.shader == u_tr || highlightSprite.renderer.material.shader == u_tr_c) {
                    Appear();
                } else {
                    Pulse();
                }
            } else if (isPointed) {
                MakePointed();
            } else {
                MakeInvisibleSlow();
            }
        }
    }

    public override void GetAlert(Observer sourse)
    {
        // The source must carry an AbstractHouseIcon, and the pointed flag simply mirrors whether
        // the mouse is over that icon.
        AbstractHouseIcon icon = sourse.GetComponent<AbstractHouseIcon>();
        if (icon.IsMouseOver) {
            isPointed = true;
        } else {
            isPointed = false;
        }
    }

    private void OnMouseEnter()
    {
        isPointed = true;
        Notify();
    }

    private void OnMouseExit()
    {
        isPointed = false;
        Notify();
    }

    protected virtual void OnMouseDown()
    {
        if (canBeSelected) {
            // Selection and sounds happen only in the default mode or with no manager, but the
            // mouse state and Notify below run on every click.
            if (manager == null || manager.curMode == LevelManager.GameMode.def) {
                isSelected = true;
                BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true);
                House house;
                // Adds a sound for the building type after the click; an unbuilt house gets only
                // the click, and the University sound needs the object to be named "AzisShip".
                if ((house = GetComponent<House>()) != null) {
                    if (house.status == House.HouseStates.broken) {
                        BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.HouseBroken);
                    } else if (house.status != House.HouseStates.unbuilt) {
                        BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.HouseSimple);
                    }
                } else if (GetComponent<Market>() != null) {
                    BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Marketplace);
                } else if (GetComponent<Mine>() != null) {
                    BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Mine);
                } else if (GetComponent<Workshop>() != null) {
                    BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Masterwork);
                } else if (GetComponent<University>() != null && gameObject.name == "AzisShip") {
                    BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Shipyard);
                }
            }
        }
        mouseReleased = false;
        Notify();
    }

    private void OnMouseUp()
    {
        mouseReleased = true;
    }

    private void MakePointed()
    {
        MakeVisible();
        if (highlightSprite.renderer.material.shader != u_tr) {
            highlightSprite.renderer.material = matAlpha;
            highlightSprite.renderer.material.SetFloat("_Alpha", 1.0f);
        }
        // Each frame moves _Alpha a fraction speed × Δt toward pointedAlpha, so with speed 3 at 60
        // fps about 5% of the remaining gap closes per frame.
        highlightSprite.renderer.material.SetFloat("_Alpha", Mathf.Lerp(highlightSprite.renderer.material.GetFloat("_Alpha"), pointedAlpha, speed * Time.deltaTime));
    }

    private void Appear()
    {
        // Coming from another material resets _Progress to 0. It then eases toward 1 and hands
        // over to matScale past 0.9, which with appearingSpeed 7 at 60 fps takes about 19 frames.
        if (highlightSprite.renderer.material.shader != u_tr_c) {
            highlightSprite.renderer.material = matAppear;
            highlightSprite.renderer.material.SetFloat("_Progress", 0.0f);
        }
        float reached = Mathf.Lerp(highlightSprite.renderer.material.GetFloat("_Progress"), 1.0f, appearingSpeed * Time.deltaTime);
        highlightSprite.renderer.material.SetFloat("_Progress", reached);
        if (reached > 0.9f) {
            highlightSprite.renderer.material = matScale;
        }
    }

    private void MakeInvisibleSlow()
    {
        // The first fading frame resets the scale to defScale and restarts _Alpha at 0. _Alpha
        // then eases toward 1, and past 0.9 the sprite is moved to layer 8.
        if (highlightSprite.renderer.material.shader != u_tr) {
            highlightSprite.transform.localScale = new Vector3(defScale, defScale, defScale);
            highlightSprite.renderer.material = matAlpha;
            highlightSprite.renderer.material.SetFloat("_Alpha", 0);
        }
        highlightSprite.renderer.material.SetFloat("_Alpha", Mathf.Lerp(highlightSprite.renderer.material.GetFloat("_Alpha"), 1.0f, speed * Time.deltaTime));
        if (highlightSprite.renderer.material.GetFloat("_Alpha") > 0.9f) {
            MakeInvisible();
        }
    }

    protected void Pulse()
    {
        highlightSprite.renderer.material = matScale;
        Vector3 curScale = highlightSprite.transform.localScale;
        // Both x and y are stepped from curScale.x while z stays 1. The direction flips test the
        // scale from before this step, so the peak passes maxSize by up to one step.
        if (isGrowing) {
            highlightSprite.transform.localScale = new Vector3(curScale.x + growStep * Time.deltaTime, curScale.x + growStep * Time.deltaTime, 1);
        } else {
            highlightSprite.transform.localScale = new Vector3(curScale.x - growStep * Time.deltaTime, curScale.x - growStep * Time.deltaTime, 1);
        }

        float checkScale = defScale * maxScale;
        if (isGrowing && curScale.x >= checkScale) {
            isGrowing = false;
        }
        checkScale = defScale;
        if (!isGrowing && curScale.x <= checkScale) {
            isGrowing = true;
        }
    }
}
