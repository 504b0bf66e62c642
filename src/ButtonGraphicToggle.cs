/*
 * Swaps an Image between the sprite it had at Awake and a disabled sprite, and records which one
 * is shown in IsEnabledState; ToggleState flips between the two.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ButtonGraphicToggle : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private Sprite disabledSprite;

    /// <summary>
    /// Starts true because Awake records the sprite already on the Image as the enabled one.
    /// </summary>
    public bool IsEnabledState { get; private set; } = true;

    private Sprite activeSprite;

    private Image image;

    private void Awake()
    {
        this.image = this.GetComponent<Image>();

        this.activeSprite = this.image.sprite;
    }

    public void SetEnabledState()
    {
        this.IsEnabledState = true;
        this.image.sprite = this.activeSprite;
    }

    public void SetDisabledState()
    {
        this.IsEnabledState = false;
        this.image.sprite = this.disabledSprite;
    }

    public void ToggleState()
    {
        if (this.IsEnabledState)
        {
            this.SetDisabledState();
        }
        else
        {
            this.SetEnabledState();
        }
    }
}
