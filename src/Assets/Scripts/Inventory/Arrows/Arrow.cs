/*
 * Shows and hides a clickable arrow. Showing puts it on layer 0, switches on colliders found on up
 * to three of its ancestors and moves it to the scene root. Hiding puts it on layer 8, can switch
 * those cached colliders off, and puts it back under the saved parent. The visibility callbacks
 * set the layer to match isVisible.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {
	//minimizing clicking 
	Transform parentTransform;
	Collider parent;
	Collider secondParent;
	Collider thirdParent;
	protected bool isVisible;
	public bool makeUnclickableAfterDisappearing = true;


	// Use this for initialization
	void Start () {
		// ShowArrow has not run yet at this point, so parentTransform is still null and HideArrow
		// logs instead of reparenting.
		HideArrow();
	}
	
	public virtual void ShowArrow()
	{
		isVisible = true;
		gameObject.layer = 0;
		//minimizing clicking
		Transform parent_transf = transform.parent;
		if (parent_transf)
		{
			parent = parent_transf.GetComponent<Collider>();
		}
		if (parent != null)
		{
			parent.enabled = true;
		}

		if (transform.parent != null)
		{
			if (transform.parent.parent != null)
			{
				secondParent = transform.parent.parent.GetComponent<Collider>();
				if (secondParent != null)
				{
					secondParent.enabled = true;
				}
				Transform third_parent_transform = transform.parent.parent.parent;
				if (third_parent_transform)
				{
					thirdParent = third_parent_transform.GetComponent<Collider>();
					if (thirdParent != null)
					{
						thirdParent.enabled = true;
					}
				}
			}
		}
		// The parent is saved before moving to the root because HideArrow restores it from this
		// field.
		parentTransform = transform.parent;
		transform.parent = transform.root;
	}
	void OnBecameVisible()
	{
		if (!isVisible)
		{
			gameObject.layer = 8;
		}
	}
	void OnBecameInvisible()
	{
		if (isVisible)
		{
			gameObject.layer = 0;
		}
	}
	public virtual void HideArrow()
	{
		isVisible = false;
		gameObject.layer = 8;
		//minimizing clicking
		if (makeUnclickableAfterDisappearing)
		{
			if (parent != null)
			{
				parent.enabled = false;
			}
			if (secondParent != null)
			{
				secondParent.enabled = false;
			}
			if (thirdParent != null)
			{
				thirdParent.enabled = false;
			}
		}
		if (parentTransform != null)
		{
			transform.parent = parentTransform;
		}
		else
		{
			Debug.Log("can't find parent transform for arrow" + gameObject.name);
		}
	}
}
