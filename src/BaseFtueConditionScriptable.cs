/*
 * Base for Ftue conditions. Initialize clears the success flag, stores a callback and creates a
 * fresh subject. OnSuccess sets the flag, runs the callback, then emits on the observable and
 * completes it.
 */
using System;

using UniRx;

public abstract class BaseFtueConditionScriptable
{
    protected bool isSuccessful = default;
    protected Action OnSuccessCallback = default;
    protected Subject<Unit> onSuccess = default;
    #region abstract functions
    public abstract string GetDescription();
    #endregion
    #region property
    public bool IsSuccessful => isSuccessful;
    public IObservable<Unit> OnSuccessObservable => onSuccess;
    #endregion
    #region virtual functions
    public virtual void Initialize(Action callback)
    {
        isSuccessful = false;
        OnSuccessCallback = callback;
        // Each Initialize creates a new subject, so subscriptions made on the previous one never
        // see later successes; subscribe after calling Initialize.
        onSuccess?.Dispose();
        onSuccess = new Subject<Unit>();
    }
    /// <summary>
    /// Initialize must run first, because onSuccess starts out null.
    /// </summary>
    public virtual void OnSuccess()
    {
        isSuccessful = true;
        OnSuccessCallback?.Invoke();
        onSuccess.OnNext(Unit.Default);
        onSuccess.OnCompleted();
    }
    #endregion
}
