/*
 * Wraps text in a TextMesh Pro style tag, for example a style named Title turns Hi into
 * <style=Title>Hi</style>.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "UI/TextStyle")]
public class TextStyle : ScriptableObject
{
    [SerializeField]
    private string textStyle;

    public string ApplyTextStyleToText(string text)
    {
        return "<style="+ textStyle + ">" + text + "</style>";
    }
}
