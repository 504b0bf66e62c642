/// <summary>
/// Base for achievement conditions: subclasses report success, a target and format arguments, and
/// GetDescription fills a format string with those arguments through string.Format.
/// </summary>
public abstract class BaseAchievementConditionScriptable
{
    #region abstract functions
    public abstract bool IsSuccessful();

    public abstract int Target();

    public abstract object[] DescriptionParams();
    #endregion
    #region virtual functions
    public virtual void Initialize(IAchievement achievement) { }

    public virtual string GetDescription(string format)
    {
        return string.Format(format, DescriptionParams());
    }
    #endregion
}
