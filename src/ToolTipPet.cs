/*
 * Pet tooltip that shows header and body text with an empty third text, then sets the favourite
 * and disliked food sprites.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class ToolTipPet : ToolTip
{
    [SerializeField, NotNull] private Image favouriteFood;
    [SerializeField, NotNull] private Image dislikeFood;

    public void Show(string header, string content, Sprite favouriteFood, Sprite dislikeFood)
    {
        ShowText(header, content, "");
        this.favouriteFood.sprite = favouriteFood;
        this.dislikeFood.sprite = dislikeFood;
    }
}
