/// <summary>
/// Base for item components: Initialize stores the owning item, Kill clears it, and Apply does
/// nothing unless overridden.
/// </summary>
public abstract class BaseItemComponentScriptable
{
    protected ItemScriptableObject parentScript;
    #region virtual functions
    public virtual void Apply() { }

    public virtual void Initialize(ItemScriptableObject script)
    {
        parentScript = script;
    }

    public virtual void Kill()
    {
        parentScript = null;
    }
    #endregion
}
