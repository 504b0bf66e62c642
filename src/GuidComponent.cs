using UnityEngine;

/// <summary>
/// Gives its object an id that stays the same between runs, so that saves and triggers can name it.
/// </summary>
public class GuidComponent : MonoBehaviour
{
    [SerializeField] private string serializedGuid;

    public string Guid => GetGuid().ToString();

    /// <summary>
    /// An object that has no id yet gets a new one, which is kept from then on.
    /// </summary>
    public System.Guid GetGuid()
    {
        if (string.IsNullOrEmpty(serializedGuid))
        {
            serializedGuid = System.Guid.NewGuid().ToString();
        }

        return System.Guid.Parse(serializedGuid);
    }
}
