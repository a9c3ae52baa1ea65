/*
 * Simple observer with no removal: Notify calls GetAlert on each subscriber, once for every time
 * that subscriber was added.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Observer : MonoBehaviour
{
    private List<Observer> subscribers = new List<Observer>();

    public virtual void GiveSubscriptionTo(Observer subscriber)
    {
        subscribers.Add(subscriber);
    }

    protected virtual void Notify()
    {
        foreach (Observer subscriber in subscribers) {
            subscriber.GetAlert(this);
        }
    }

    public abstract void GetAlert(Observer sourse);
}
