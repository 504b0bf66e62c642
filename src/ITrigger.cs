/// <summary>
/// Contract for objects that expose an event raised when their trigger is entered.
/// </summary>
public interface ITrigger
{
    ITriggerEvent OnTriggerEntered { get; }
}
