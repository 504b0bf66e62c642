/*
 * Clickable map icon for one teleporter: it follows the teleporter's transform and shows a locked
 * or unlocked sprite. On click it either raises the guardian error message or passes the zone name
 * to a callback supplied by the caller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using DG.Tweening;

public class TeleportIcon : MonoBehaviour
{
    [SerializeField]
    Button button = null;

    [SerializeField]
    FollowTransform followTransform = null;

    [NotNull]
    [SerializeField]
    Image icon;

    [NotNull]
    [SerializeField]
    Sprite lockedIcon;

    [NotNull]
    [SerializeField]
    Sprite unlockedIcon;

    [NotNull]
    [SerializeField]
    GameEventErrorMessage gameEventErrorMessage;

    [NotNull]
    [SerializeField]
    ErrorMessage guardianNotDefeatedErrorMessage;
    
    private string teleportAreaName = string.Empty;
    private Action<string> onTeleportCallback;

    /// <summary>
    /// Defaults to false, so clicks raise the error message until SetEnabled(true) is called.
    /// </summary>
    private bool isEnabled;

    public void SetTeleportArea(Teleporter teleporter, Action<string> callback = null)
    {
        teleportAreaName = teleporter.ZoneName;
        this.onTeleportCallback = callback;
        followTransform.Target = teleporter.transform;

        // Removing the existing listeners first keeps a single OnTeleport handler when the icon is
        // reassigned.
        button?.onClick.RemoveAllListeners();
        button?.onClick.AddListener(OnTeleport);
    }

    public void SetEnabled(bool enabled)
    {
        isEnabled = enabled;
        icon.sprite = isEnabled ? unlockedIcon : lockedIcon;
    }

    void OnTeleport()
    {
        if (!isEnabled)
        {
            gameEventErrorMessage.Raise(guardianNotDefeatedErrorMessage);
            return;
        }

        // An icon that is enabled but has no zone name does nothing on click.
        if (string.IsNullOrEmpty(teleportAreaName))
        {
            return;
        }

        onTeleportCallback?.Invoke(teleportAreaName);
    }
}
