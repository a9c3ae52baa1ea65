using UnityEngine;

// Trophy room: its children named "0".."19" are the trophies by id; those not earned are hidden (layer 8).
public class TrophysController : MonoBehaviour
{
    private void Start()
    {
        bool[] trophys = BasePlayer.Instance.ActivePlayer.trophys;
        for (int i = 0; i < trophys.Length; i++)
        {
            // Each index of trophys needs a child of that name, or .gameObject throws.
            CommonActs.SetLayerRecursively(transform.FindChild(i.ToString()).gameObject, trophys[i] ? 0 : 8);
        }
    }
}
