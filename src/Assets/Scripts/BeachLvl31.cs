/*
 * Drives a staged beach construction site. Each frame it keeps the worker icons in step with the
 * worker limit and advances build progress by elapsed time multiplied by the number of working
 * workers. It reveals the BeachItems object that matches the current progress and charges gold and
 * ore at each stage threshold. A shortage of either resource, or too few workers, switches the
 * site to waiting. While waiting, a countdown sends workers away and a check restarts production
 * once resources and workers suffice. Worker arrivals and firings keep workersWorking, the workers
 * list and the status consistent with each other.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeachLvl31 : University
{

    /// <summary>
    /// Objects revealed in order as the build progresses; the first stands for progress 0 and the
    /// last for progress 1.
    /// </summary>
    public List<GameObject> BeachItems;

    /// <summary>
    /// Number of workers who must be on site before production starts; dropping below it puts the
    /// site into waiting.
    /// </summary>
    public int minWorkersToStart;

    protected override void Update()
    {
        if (icons.Count < this.maxWorkers)
        {
            DrawNeededIcons();
        }
        else if (icons.Count > this.maxWorkers)
        {
            RemoveUnnecessaryIcons();
        }
        // проверка наличия рабочих
        if (this.workers.Count == 0)
        {
            SetStatus(Status.empty);
        }

        if (workersWorking > 0 && this.status == Status.production)
        {
            // Progress scales with the number of workers: with 2 working and baseWorkingTime 10,
            // progress reaches 1 after 5 seconds.
            currentProductionTime += Time.deltaTime * (float)workersWorking;
            this.progress = currentProductionTime / this.baseWorkingTime;
            this.progressBar.progress = this.progress;
        }
        if (!isSwitching)
        {
            if (CheckForDisorder())
            {
                SwitchIcons();
                this.isSwitching = true;
            }
        }
        MoveIcon();
        if (this.status == Status.production && !this.isBuild)
        {
            // Re-armed on every production frame, so a waiting countdown always starts from the
            // full waitingBeforeGoBack.
            waitingBeforeGoBackTimer = waitingBeforeGoBack;
            // конец постройки
            if (this.progress >= 1.0f)
            {
                EndConstruction();
            }

            // смена спрайтов
            int ind = Mathf.RoundToInt((this.progress) * (BeachItems.Count - 1));


            Debug.Log(ind);
            if (ind != currentSpriteNum)
            {
                BeachItems[ind].renderer.enabled = true;
                this.currentSpriteNum = ind;
            }
            // Each time progress crosses the next threshold, the threshold moves on by one stage
            // and one stage's price is charged. The check against 1 stops charging once the build
            // is complete.
            if (this.progress >= this._payPercantage && this.progress < 1.0f)
            {
                _payPercantage += 1f / NumberBuildingStages;

                int goldCount = minGoldPrice;
                int oreCount = minOrePrice;
                if (baza.goldValue - goldCount >= 0)
                {
                    if (baza.oreValue - oreCount >= 0)
                    {
                        baza.goldValue -= goldCount;
                        baza.oreValue -= oreCount;
                    }
                    else
                    {
                        SetStatus(Status.waiting);
                        baza.dialog.ShowMessage("GAME.NOT_ENOUGH_ORE");
                    }
                }
                else
                {
                    SetStatus(Status.waiting);
                    baza.dialog.ShowMessage("GAME.NOT_ENOUGH_GOLD");
                }
            }

        }

        // Если ждем денег
        if (this.status == Status.waiting)
        {

            waitingBeforeGoBackTimer -= Time.deltaTime;
            //Если кончилось время ожидания, то просим рабочего уйти
            if ((waitingBeforeGoBackTimer <= 0 && this.workers.Count > 0))
            {
                foreach (GameObject g in icons)
                {
                    MinerIcon mi = g.GetComponent<MinerIcon>();

                    if (mi.status == MinerIcon.MinerIconStatus.fireMiner || mi.status == MinerIcon.MinerIconStatus.miner)
                    {
                        mi.status = MinerIcon.MinerIconStatus.noMiner;
                        break;
                    }
                }
                FireWorker();
            }


            int goldCount = minGoldPrice;
            int oreCount = minOrePrice;
            // Resuming charges the stage payment that had failed and advances the threshold, the
            // same way the production branch does.
            if (baza.goldValue - goldCount >= 0 && baza.oreValue - oreCount >= 0 && this.workers.Count >= this.minWorkersToStart)
            {
                SetStatus(Status.production);
                baza.goldValue -= goldCount;
                baza.oreValue -= oreCount;
                _payPercantage += 1f / NumberBuildingStages;
            }
        }
    }

    public override void OnWorkerArrivedOnBuildingPos(Worker worker)
    {
        this.workersWorking++;
        worker.transform.LookAt(spriteObject.transform.position);
        worker.transform.eulerAngles = new Vector3(0.0f, worker.transform.eulerAngles.y, worker.transform.eulerAngles.z);
        // Workers who arrive after the quorum start repairing at once. Earlier arrivals are all
        // switched together below, when the count reaches minWorkersToStart exactly.
        if (this.workersWorking >= this.minWorkersToStart)
        {
            worker.SetStatus(Worker.WorkerStatus.Repairing);
        }
        this.workers.Add(worker);
        if (this.workersWorking == this.minWorkersToStart)
        {
            SetStatus(Status.production);
            foreach (Worker wrk in this.workers)
            {
                wrk.SetStatus(Worker.WorkerStatus.Repairing);
            }
        }
        AddWorker();
    }

    protected override void FireWorker()
    {
        // The workers list must hold at least one worker here. The first worker added is the one
        // released, and its position returns to unusedPos for the next arrival.
        if (this.workersWorking > 0)
        {
            this.workersWorking--;
        }

        //Освобождаем позицию, чтобы заселить на ней нового работника
        this.unusedPos.Add(this.workers[0].target);
        //Отправляем рабочего отдыхать
        this.workers[0].GoBack();
        //Удаляем рабочего из списка работающих на здании
        this.workers.RemoveAt(0);
        if (this.workersWorking < this.minWorkersToStart)
        {
            SetStatus(Status.waiting);
        }
    }
}
