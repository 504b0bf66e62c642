/*
 * Assigns sprites to a dialog's icons, the first sprite to every entry in icons and the second to
 * the optional specialIcon, and plays an optional timeline.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Playables;

public class FtueDialogIcon : MonoBehaviour {
    [NotNull] [SerializeField] private UnityEngine.UI.Image[] icons = null;
    [SerializeField] private UnityEngine.UI.Image specialIcon = null;
    [SerializeField] private PlayableDirector director = null;

    public void SetIcons(Sprite icon1, Sprite icon2) {
        for (var i = 0; i < icons.Length; i++) {
            icons[i].sprite = icon1;
        }

        if (specialIcon != null) {
            specialIcon.sprite = icon2;
        }
    }

    public void Play() {
        director?.Play();
    }
}
