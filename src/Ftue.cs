using NetworkMessages;
using Sirenix.OdinInspector;
using UniRx;

/// <summary>
/// Client copy of one tutorial step's server state. Once every condition of its script holds, the
/// step is COMPLETED, the server is told, and FtueCollection.OnFtueComplete is raised.
/// </summary>
public class Ftue
{
    [ShowInInspector] private FtueScriptableObject ftueScript;

    [ShowInInspector] public ReactiveProperty<FtueStatusEnum> StatusProperty = new ReactiveProperty<FtueStatusEnum>();

    public FtueStatusEnum Status => StatusProperty.Value;

    public FtueScriptableObject FtueScript => ftueScript;

    private readonly FtueCollection ftueCollection;

    public Ftue(FtueScriptableObject ftueScript, FtueCollection ftueCollection)
    {
        this.ftueScript = ftueScript;
        this.ftueCollection = ftueCollection;
    }

    /// <summary>
    /// Starts watching the script's conditions; a completed step is left as it is.
    /// </summary>
    public void Initialize()
    {
        if (Status == FtueStatusEnum.COMPLETED)
        {
            return;
        }

        ftueScript.Initialize(OnConditionSuccess);
    }

    /// <summary>
    /// Runs on each condition's success; the step completes only when all of them hold.
    /// </summary>
    private void OnConditionSuccess()
    {
        if (Status == FtueStatusEnum.COMPLETED || !ftueScript.IsSuccessful())
        {
            return;
        }

        StatusProperty.Value = FtueStatusEnum.COMPLETED;
        ftueCollection.UpdateFtueProgress(this, () => ftueCollection.OnFtueComplete.Invoke(ftueScript.FtueId));
    }
}
