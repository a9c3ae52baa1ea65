/*
 * Emits dust only while the closest Worker above this object is repairing. Start finds that worker
 * and the emitter once; Update checks the status every frame and changes the emitter only when it
 * must switch on or off.
 */
using UnityEngine;

public class WorkerDustSwitcher : MonoBehaviour
{
    private Worker worker;
    private ParticleEmitter emitter;

    public float minEmission = 0.5f;
    public float maxEmission = 2;

    void Start()
    {
        worker = GetWorker();
        if (worker == null)
        {
            // A disabled component gets no Update calls, so the null worker is never read.
            enabled = false;
        }

        emitter = GetComponent<ParticleEmitter>();
    }

    void Update()
    {
        if (!emitter.enabled && worker.status == Worker.WorkerStatus.Repairing)
        {
            emitter.minEmission = minEmission;
            emitter.maxEmission = maxEmission;
            emitter.enabled = true;
        }
        else if (emitter.enabled && worker.status != Worker.WorkerStatus.Repairing)
        {
            emitter.minEmission = minEmission;
            emitter.maxEmission = maxEmission;
            emitter.enabled = false;
        }
    }

    private Worker GetWorker()
    {
        var transf = transform.parent;
        Worker result = null;
        // The search starts at the parent, so a Worker on this object itself is skipped.
        while (result == null && transf != null)
        {
            result = transf.GetComponent<Worker>();
            transf = transf.parent;
        }

        return result;
    }
}
