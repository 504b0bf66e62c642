/*
 * Copies the sprite and image type of a given Image onto its own, sizes its rect and stores a
 * click callback.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class FtueHole : MonoBehaviour {
    [NotNull] [SerializeField] private Image image = null;

    private Action onClick;

    public void Setup(Image image, Vector2 size, Action onClick) {
        this.image.sprite = image.sprite;
        this.image.type = image.type;
        this.rectTransform().sizeDelta = size;

        this.onClick = onClick;
    }
}
