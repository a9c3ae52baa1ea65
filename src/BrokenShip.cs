/*
 * A mine with a finite ore store: each added ore chunk lowers remainingOre, and Update picks a
 * sprite material from how much ore remains. When the ore runs out, it fires the workers one by
 * one and, once none are working, shuts the mine down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BrokenShip : Mine
{
    public int totalOre;
    public int remainingOre;
    public List<Material> materials;
    public GameObject spriteObj;
    public int curSpriteNum;
    public int spriteNum;
    private bool fired;
    private bool done;

    private void Awake()
    {
        remainingOre = totalOre;
    }

    protected override void Start()
    {
        base.Start();
        if (progressBar != null) {
            progressBar.progress = 0.0f;
        }
    }

    protected override void Update()
    {
        base.Update();
        // Materials run from empty at index 0 to full at the last index. With totalOre 100,
        // remainingOre 40 and five materials, 0.4 × 4 = 1.6 rounds to 2, and a negative remainder
        // gives an index that the check skips.
        spriteNum = Mathf.RoundToInt((float)remainingOre / totalOre * (materials.Count - 1));
        if ((spriteNum != curSpriteNum) && (spriteNum < materials.Count) && (spriteNum > -1)) {
            spriteObj.renderer.material = materials[spriteNum];
            curSpriteNum = spriteNum;
        }
        if (remainingOre <= 0 && !fired) {
            SetStatus(Status.waiting);
            fired = true;
            StartCoroutine(FireAll());
        }
        if (remainingOre <= 0 && workersWorking == 0 && !done) {
            done = true;
            maxWorkers = 0;
            RemoveUnnecessaryIcons();
            Destroy(GetComponent<DefHighlight>());
            spriteObj.renderer.material.SetFloat("_Brightness", 1);
            progressBarGO.SetActiveRecursively(false);
        }
    }

    protected override void OnOrechunkAdd()
    {
        base.OnOrechunkAdd();
        remainingOre -= oreAmount;
    }
	
    private IEnumerator FireAll()
    {
        // Each pass fires the first icon holding a miner or fireMiner, then waits firingDelay
        // seconds before the next pass.
        while (workersWorking > 0) {
            foreach (var go in icons) {
                if (go.GetComponent<MinerIcon>().status == MinerIcon.MinerIconStatus.miner || go.GetComponent<MinerIcon>().status == MinerIcon.MinerIconStatus.fireMiner) {
                    OnFilledWorkerIconClicked(go.GetComponent<MinerIcon>());
                    break;
                }
            }
            yield return new WaitForSeconds(firingDelay);
        }
    }
}
