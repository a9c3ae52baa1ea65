/*
 * Base for main-menu pages. Start subscribes OnButtonClick to each observed ButtonBehaviour, and
 * the default handler shows this page (layer 0) only when at least one player exists.
 */
using UnityEngine;

// Class for main menu components. Parent
public class IMainMenu : MonoBehaviour 
{
    public GameObject[] buttonObserver;

    ButtonBehaviour buttonBehaviour;

    public virtual void Start () 
    {
        foreach (GameObject o in buttonObserver)
        {
            buttonBehaviour = (ButtonBehaviour)o.GetComponent(typeof(ButtonBehaviour));
            buttonBehaviour.OnButtonClick += OnButtonClick;
        }
    }

    public virtual void OnButtonClick(object sender, ButtonBehaviour.eButtonTag tag)
    {
        if (BasePlayer.Instance.PlayerDic.Count == 0)
        {
            return;
        }
        // enable objects
        CommonActs.SetLayerRecursively(this.gameObject , 0);
    }
}
