/*
 * Draws a mission entry whose material shows whether it is done, and scrolls its label when the
 * label is wider than its group. MarkAsDone plays the particle and sound effects only on the first
 * switch to done, and MakeInvisible/MakeVisible hide and restore the label text through a private
 * copy.
 */
using UnityEngine;
using System.Collections;

public class Mission : MonoBehaviour
{
	public Material checkedMat, uncheckedMat;
	public int emittingTime = 0;
	public ParticleSystem emitter;
	bool isDone = false;
	string text;
	public string Text, preparedText;
	public bool isRectSet = false;
	public float labelFreezeTime = 3.0f, labelMovingSpeed = 30.0f;
	float _labelFreezeTimer = 0.0f;
	bool _isLabelMoving = false;
	bool _isLabelMovingLeft = true;
	public Rect labelRect = new Rect();
	public Rect groupRect = new Rect();

	public bool IsDone { get { return isDone; } }

	// Update is called once per frame
	void Update()
	{
		if (labelRect.width > groupRect.width)
		{
			// The label waits labelFreezeTime, then slides until it reaches an edge, where it
			// stops and reverses.
			if (!_isLabelMoving && _labelFreezeTimer < labelFreezeTime)
			{
				_labelFreezeTimer += Time.deltaTime;
			}
			else if (!_isLabelMoving)
			{
				_isLabelMoving = true;
				_labelFreezeTimer = 0.0f;
			}

			if (_isLabelMoving)
			{
				if (_isLabelMovingLeft)
				{
					labelRect.x -= labelMovingSpeed * Time.deltaTime;
				}
				else
				{
					labelRect.x += labelMovingSpeed * Time.deltaTime;
				}

				// With group width 100 and label width 160, x stays between -60 and 0.
				if (labelRect.x >= 0.0f)
				{
					labelRect.x = 0.0f;
					_isLabelMoving = false;
					_isLabelMovingLeft = !_isLabelMovingLeft;
				}

				if (labelRect.x <= groupRect.width - labelRect.width)
				{
					labelRect.x = groupRect.width - labelRect.width;
					_isLabelMoving = false;
					_isLabelMovingLeft = !_isLabelMovingLeft;
				}
			}
		}

	}

	void Start()
	{
		emitter.Stop();
	}

	public void MakeInvisible()
	{
		gameObject.layer = 8;
		text = Text;
		Text = string.Empty;
	}

	public void MakeVisible()
	{
		gameObject.layer = 0;
		Text = text;
	}


	public void MarkAsDone()
	{
		// text is non-null only after MakeInvisible has run, so a hidden mission is revealed
		// before it is checked.
		if (text != null)
			MakeVisible();

		if (!isDone)
		{
			emitter.Play();
			BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Achievment, true);
			StartCoroutine(Emitt());
		}
		isDone = true;
		renderer.material = checkedMat;
	}

	public void MarkAsUndone()
	{
		isDone = false;
		renderer.material = uncheckedMat;
	}

	IEnumerator Emitt()
	{
		yield return new WaitForSeconds(emittingTime);
	}
}
