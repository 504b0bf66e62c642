/// <summary>
/// Marker for everything that is passed through the Dispatcher to a state.
/// </summary>
public interface IAction
{
}
