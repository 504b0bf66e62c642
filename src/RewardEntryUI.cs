/*
 * One revealed reward in the chest reward grid: it shows the item's icon and the quantity for the
 * chest level, plays its intro, and on claim registers its rect transform by item id.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using TMPro;
using JetBrains.Annotations;

public class RewardEntryUI : MonoBehaviour
{
    [NotNull, SerializeField] private Image itemImg = default;
    [NotNull, SerializeField] private TextMeshProUGUI amount = default;
    [NotNull, SerializeField] private PlayableDirector director = default;
    [NotNull, SerializeField] private RectTransformRegistry rectTransformRegistry = default;

    private ItemScriptableObject itemObject = default;

    public void Initialize(RewardData data, int level)
    {
        itemObject = Singleton<Boot>.Instance.ItemSystem.GetItem(data.ItemObject.ItemId);
        // The icon is left unchanged when the item system does not know the id.
        if (null != itemObject)
        {
            itemImg.sprite = itemObject.Icon;
        }
        amount.text = Singleton<Boot>.Instance.AwardSystem.GetRewardedQty(data, level).ToString();

        director.Play();

        // Every particle system under this entry starts together with the director.
        var particles = GetComponentsInChildren<ParticleSystem>();
        foreach(var particle in particles)
        {
            particle.Play();
        }
    }

    public void OnClaim()
    {
        rectTransformRegistry.RewardRectTransform.Add(itemObject.ItemId, this.rectTransform());
    }
}
