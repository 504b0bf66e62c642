/// <summary>
/// Sets a gem's countdown.
/// </summary>
public class GemActionUpdateCountdown : GemAction
{
    public string Id;
    public int Countdown;
}
