/*
 * Relays location-trigger GUIDs from FtueLocationTrigger to whoever subscribes, through a single
 * shared subject.
 */
using System;
using UniRx;

public class FtueLocationTriggerManager : Singleton<FtueLocationTriggerManager>
{
    private Subject<string> onFtueLocationTriggered = new Subject<string>();

    public IObservable<string> OnFtueLocationTriggered => onFtueLocationTriggered;

    public void Trigger(string triggerId)
    {
        onFtueLocationTriggered.OnNext(triggerId);
    }
}
