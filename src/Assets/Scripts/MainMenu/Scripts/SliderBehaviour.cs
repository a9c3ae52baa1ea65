/*
 * Moves a slider knob inside the SliderCorners box as the mouse drags it, keeps its position as a
 * 0–1 Percentage, and reports it through a static event and an instance event when the drag ends.
 * The box's x is mirrored (-SliderCorners.x), and the knob's other axis follows the percentage.
 * Vertical sliders take input only while more than seven players are listed.
 */
using System.Linq;
using UnityEngine;

public class SliderBehaviour : MonoBehaviour
{
    public delegate void OnSliderDragHandler(object sender, float percentage);
    public static event OnSliderDragHandler OnStaticSliderDrag;

    public event OnSliderDragHandler OnSliderDrag;

    public float Percentage;
    public bool HorizontalSlider;

    public Rect SliderCorners;

    private bool dragging = false;

    void Start () {
        if(!HorizontalSlider && BasePlayer.Instance.PlayerDic.Keys.Count <= 7) {
            collider.enabled = false;
        }
	}
	
	void Update () {
        if(HorizontalSlider) {
        } else if(BasePlayer.Instance.PlayerDic.Keys.Count > 7)
        {
            collider.enabled = true;
        } else if(!HorizontalSlider && BasePlayer.Instance.PlayerDic.Keys.Count <= 7 && collider.enabled != false) {
            collider.enabled = false;
            SetPercentage(0);
            if (OnStaticSliderDrag != null)
                OnStaticSliderDrag(gameObject, Percentage);
            if (OnSliderDrag != null)
                OnSliderDrag(gameObject, Percentage);
        }
	}

    public void SetPercentage(float perc) {
        Percentage = perc;
        var v = new Vector3(-SliderCorners.x, SliderCorners.y, transform.position.z);
        // perc 0 puts the knob at (-x, y) and perc 1 at (-x - width, y + height).
        v.x -= SliderCorners.width*perc;
        v.y += SliderCorners.height*perc;
        transform.position = v;
    }

    void OnMouseDrag ()
    {
		var tv = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        var v = new Vector3(tv.x, tv.y, transform.position.z);
        if(HorizontalSlider) {
            // Read from the position before this frame's move, so it lags one drag step; e.g. x 1,
            // width 2: knob at -1 gives 0, at -3 gives 1.
            Percentage = Mathf.Abs(
                1f - (transform.position.x + SliderCorners.x + SliderCorners.width)/SliderCorners.width);
            if(v.x > -SliderCorners.x) v.x = -SliderCorners.x;
            else if(v.x < -SliderCorners.x - SliderCorners.width) v.x = -SliderCorners.x - SliderCorners.width;
            v.y = SliderCorners.y + SliderCorners.height*Percentage;
        } else {
            // Knob at y gives 0; knob at y - height gives 1.
            Percentage = Mathf.Abs((transform.position.y - SliderCorners.y)/SliderCorners.height);
            if(v.y > SliderCorners.y) v.y = SliderCorners.y;
            else if(v.y < SliderCorners.y - SliderCorners.height) v.y = SliderCorners.y - SliderCorners.height;
            v.x = -(SliderCorners.x + SliderCorners.width * Percentage);
        }
        transform.position = v;
        dragging = true;
    }

    void OnMouseUp() {
        // A click without any drag sends no event.
        if(!dragging) return;
        dragging = false;
        Debug.Log(this +": "+Percentage+"% (sender)");
        if (OnStaticSliderDrag != null)
            OnStaticSliderDrag(gameObject, Percentage);
        if (OnSliderDrag != null)
            OnSliderDrag(gameObject, Percentage);
    }
}
