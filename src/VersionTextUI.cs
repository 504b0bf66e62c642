/*
 * Writes the version string into a legacy Text and a TextMeshProUGUI when either is on the same
 * object. The string is fetched once and cached in a static field that every instance reuses.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VersionTextUI : MonoBehaviour
{
    private static string versionString = null;

    private void Awake()
    {
        if (versionString == null)
        {
            versionString = VersionUtility.GetVersion();
        }

        //if legacy text
        Text text = this.GetComponent<Text>();
        if (null != text)
        {
            text.text = versionString;
        }

        //if textmeshpro
        TextMeshProUGUI textmeshpro = GetComponent<TextMeshProUGUI>();

        if (null != textmeshpro)
        {
            textmeshpro.text = versionString;
        }
    }
}
