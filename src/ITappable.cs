/// <summary>
/// Contract for objects that respond to a tap.
/// </summary>
public interface ITappable
{
    void Tap();
}
