// Stand-in for Tymski's SceneReference: a serialized scene asset reference that gives its path.
using System;

[Serializable]
public class SceneReference
{
    [UnityEngine.SerializeField] private string scenePath = string.Empty;

    public string ScenePath => scenePath;

    public static implicit operator string(SceneReference sceneReference) => sceneReference.ScenePath;
}
