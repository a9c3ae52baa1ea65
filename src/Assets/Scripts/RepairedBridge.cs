/*
 * Turns a repaired bridge back into its broken counterpart. Setting the broken status moves the
 * sprite objects under the broken bridge object with matching broken materials, then swaps the
 * hierarchy so this object sits beneath it, and hands control to its BrokenBridge component.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode()]
public class RepairedBridge : MonoBehaviour {

    public enum RepairedBridgeStatuses { defStatus, broken };
    public GameObject brokenBridgeGO;
    public List<GameObject> spriteObjs = new List<GameObject>();
    public RepairedBridgeStatuses status;
    public List<Material> brokenBridgeMats = new List<Material>();
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
    public void SetStatus(RepairedBridgeStatuses newStatus)
    {
        switch (newStatus)
        {
            // defStatus only records the status and changes nothing in the scene back.
            case RepairedBridgeStatuses.defStatus:
                status = RepairedBridgeStatuses.defStatus;
                break;
            case RepairedBridgeStatuses.broken:
                status = RepairedBridgeStatuses.broken;
                for (int i = 0; i < spriteObjs.Count; i++)
                {
                    spriteObjs[i].transform.parent = brokenBridgeGO.transform;
                    // brokenBridgeMats is indexed in step with spriteObjs and needs at least as
                    // many entries.
                    spriteObjs[i].renderer.material = brokenBridgeMats[i];
                }
                // brokenBridgeGO is first moved to this object's parent, so it is no longer below
                // this object when the next line nests this object under it, since Unity won't
                // parent a transform under its own child.
                brokenBridgeGO.transform.parent = transform.parent;
                transform.parent = brokenBridgeGO.transform;
                gameObject.layer = 8;
                brokenBridgeGO.layer = 0;
                BrokenBridge brokenBridge = brokenBridgeGO.GetComponent<BrokenBridge>();
                if (brokenBridge == null)
                {
                    Debug.LogError("cannot find broken bridge component on " + brokenBridgeGO.name);
                }
                else
                {
                    brokenBridge.enabled = true;
                    brokenBridge.SetStatus(BrokenBridge.BrokenBridgeStatuses.broken);
                }
                // This component stops updating, and the BrokenBridge takes over.
                this.enabled = false;
                break;
            default:
                status = newStatus;
                break;
        }
    }
}
