/*
 * Screen icon for a collectible that follows its world object and reports taps through the given
 * callback. isUseGroupIcon chooses the group sprite or the collectible's own sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CollectibleIcon : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private FollowTransform followTransform;
    [SerializeField] private Image iconImage;

    [SerializeField] private bool isUseGroupIcon = true;

    private Collectible collectible;
    private Action<Collectible> onCollected;

    /// <summary>
    /// Old listeners are removed first so the icon only reports its current collectible. If
    /// followTransform is set, the collectible must already have a CollectibleSpawn.
    /// </summary>
    public void SetCollectible(Collectible collectible, Action<Collectible> onCollected)
    {
        this.collectible = collectible;
        this.onCollected = onCollected;

        var collectibleData = Boot.Instance.ItemSystem.GetCollectibleData(collectible.CollectibleId);

        if (iconImage != null)
        {
            iconImage.sprite = isUseGroupIcon ? collectibleData.GroupIcon : collectibleData.Icon;
        }

        if (button != null)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnCollectCollectible);
        }

        if (followTransform != null)
        {
            followTransform.Target = collectible.CollectibleSpawn.transform;
        }

        collectible.IconTransform = transform;
    }

    private void OnCollectCollectible()
    {
        onCollected?.Invoke(collectible);
    }
}
