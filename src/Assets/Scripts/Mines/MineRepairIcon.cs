/*
 * Drives the repair icon on an unbuilt mine in the default game mode. The icon shows when the mine
 * is selected, switches to an OK marker once a repair is ordered, and to a progress bar fed from
 * the mine's construction progress while it builds. A press orders the repair; if the order does
 * not take, a timed warning panel lists each requirement the base lacks. Hover shows a cost panel,
 * which mouse exit removes.
 */
using UnityEngine;
using System;

public class MineRepairIcon : AbstractHouseIcon {

		GameObject				infoPanGO;
	public 	Transform		infoPanPos;
										float					infoPanTimer;
										float					infoPanTime	=	2;

										Mine			 	mine;
										DefHighlight 	highlight;

		void Start() {
				gameObject.layer = 8;
				okIcon.layer = 8;
				manager = CommonActs.GetManager(this);
				// Expects the Mine on the direct parent; the highlight used for selection is read
				// from that same object.
				mine = transform.parent.GetComponent<Mine>();
				highlight = mine.GetComponent<DefHighlight>();
				defaultMat = gameObject.renderer.material;

				// animation preparing
				maxSize = transform.localScale.x * maxScale;
				// Half the scale range divided by the cycle time: a range of 0.28 over a cycle of
				// 4 gives 0.035 per second.
				growStep = (maxSize - transform.localScale.x) / pulseCycleTime / 2;
				origSize = transform.localScale.x;
		}
	
		void Update() {
				if (manager.curMode == LevelManager.GameMode.def && !mine.isBuild) {
						if (highlight.IsSelected && !mine.mss.OrderedConstruction)
								IconOn();
						else if (mine.mss.OrderedConstruction && !mine.mss.IsConstructing) {
								IconOn();
								RestoreIcon();
								okIcon.layer = 0;
						}
						else if (mine.mss.IsConstructing) {
								IconOn();
								RestoreIcon();
	
								okIcon.layer = 8;
								progressBar.layer = 0;
	
								// Progress reaches the bar through its material's _Progress shader
								// property, updated every frame.
								progressBar.renderer.material.SetFloat("_Progress", mine.mss.GetConstructionProgress());
						}
						else
								IconOff();
				}
				else {
						IconOff();
						// Outside the default mode, or once the mine is built, the OK marker is
						// also moved back to layer 8.
						okIcon.layer = 8;
				}

				// remove all infopan menu from scene in 2 sec
				if (infoPanGO && (infoPanTimer > 0) && (infoPanTimer < infoPanTime))
						infoPanTimer += Time.deltaTime;
				else if (infoPanGO && (infoPanTimer >= infoPanTime)) {
						Destroy(infoPanGO);
						infoPanTimer = 0;
				}
		}

		void OnMouseDown() {
				if (!mine.mss.OrderedConstruction) {
						mine.mss.OrderConstruction();
		
						// OrderConstruction may leave the order unset; in that case the base's
						// stock is checked to show what is missing.
						if (!mine.mss.OrderedConstruction) {
								Baza baza = manager.BazaGO.GetComponent<Baza>();
		
								if (infoPanGO)
										Destroy(infoPanGO);
	
								// Each slot stays zero unless that resource is short: with a
								// repair price of 50 gold and 30 in stock, slot 0 becomes 50; slot
								// 3 is never set here.
								int[] required = new int[4];
								infoPanGO = CommonActs.InstantiateInfoPan(transform, this.gameObject);
								if (manager.mineRepairingGold > baza.goldValue)
										required[0] = manager.mineRepairingGold;
								if (manager.mineRepairingOre > baza.oreValue)
										required[1] = manager.mineRepairingOre;
								// Workers count both the available number and the free worker
								// objects.
								if (manager.workersToRepairMine > baza.workersAvailable + baza.GetFreeWorkersGOList().Count)
										required[2] = manager.workersToRepairMine;
								baza.dialog.ShowMessageInfoPanel(required[0], required[1], required[2], required[3], infoPanGO);
								infoPanTimer = Time.deltaTime;
						}
				}
		}
	
		void OnMouseOver() {

				if ((manager.curMode == LevelManager.GameMode.def) && !mine.mss.OrderedConstruction && infoPanGO == null && infoPanPos != null) {

										infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, mine.gameObject);

										if (infoPanGO) {
												InfoPan iPC = infoPanGO.GetComponent<InfoPan>();
												Baza baza = manager.BazaGO.GetComponent<Baza>();

												if (iPC != null) {
														// The plus flags are false so the panel shows these
														// amounts as costs, unlike the mail icon's income
														// panel.
														iPC.gold = manager.mineRepairingGold;
														iPC.goldPlus = false;
														iPC.ore = manager.mineRepairingOre;
														iPC.orePlus = false;
														iPC.workers = manager.workersToRepairMine;
														iPC.Init(Convert.ToString(baza.dialog.BuildingNames["Mine"]), baza);
	
								} else {
										Destroy(infoPanGO);
										Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
								}
						}
				}
		}
	
		void OnMouseExit() {
				if (infoPanGO != null) {
        				InfoPan iPC = infoPanGO.GetComponent<InfoPan>();
        				// Only warning panels survive the exit, and only until their countdown has
        				// run.
        				if (!iPC.negative)
            				Destroy(infoPanGO);
        				else if (infoPanTimer >= infoPanTime) {	// when warning display AFTER its timer runs out

            				Destroy(infoPanGO);
            				infoPanTimer = 0;
        				}
				}
		}
}
