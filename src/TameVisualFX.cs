/*
 * Shows taming feedback: net particle effects, an emoji sprite animated by feedDirector, and a
 * coloured, localized chance text. OnEnable resets everything to stopped and hidden. OnEmotion
 * swaps the emoji for the sprite mapped to an emotion and restarts the feed timeline. OnFeed stops
 * the net effects and picks a happy, sad or neutral sprite and text from the sign of its value.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


#pragma warning disable 0108
public class TameVisualFx : SerializedMonoBehaviour
{
    [NotNull, SerializeField] private ParticleSystem[] netStruggleFx;
    [NotNull, SerializeField] private ParticleSystem[] netBrokenFx;
    [NotNull, SerializeField] private PlayableDirector feedDirector;

    [NotNull, SerializeField] private Transform emoji;
    [NotNull, SerializeField] private SpriteRenderer feedImg;


    [NotNull, SerializeField] private Sprite happySprite;
    [NotNull, SerializeField] private Sprite sadSprite;
    [NotNull, SerializeField] private Sprite neutralSprite;

    [NotNull, SerializeField] private TextMeshPro chanceText;

    /// <summary>
    /// Emotions with no entry here are ignored by OnEmotion.
    /// </summary>
    [SerializeField] Dictionary<PetEmotion, Sprite> PetEmotionSprites;

    [SerializeField] private Color chanceUpColor;
    [SerializeField] private Color chanceDownColor;


    public enum PetEmotion
    {
        QuestionMark,
        Sniffing,
        Thinking,
        Happy,
        Irritated,
    }

    /// <summary>
    /// The inspector dropdown takes its choices from LocalizationValues.
    /// </summary>
    [ValueDropdown("LocalizationValues"), LocalizationRequired] public string LocalizedChanceUpID;

    [ValueDropdown("LocalizationValues"), LocalizationRequired] public string LocalizedChanceDownID;

    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector, ReadOnly] public string ChanceUpText => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedChanceUpID);

    [ShowInInspector, ReadOnly] public string ChanceDownText => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedChanceDownID);
    

    public void OnEnable()
    {
        StopFx(netStruggleFx);
        StopFx(netBrokenFx);
        this.emoji.gameObject.SetActive(false);
        this.feedDirector.Stop();

        this.chanceText.text = string.Empty;
    }

    public void OnEmotion(PetEmotion emotion)
    {
        if (PetEmotionSprites.ContainsKey(emotion))
        {
            // Stopping and hiding before the swap makes Play restart the feed timeline from its
            // beginning, even if it was already running.
            this.feedDirector.Stop();
            this.emoji.gameObject.SetActive(false);
            
            feedImg.sprite = PetEmotionSprites[emotion];
            
            this.emoji.gameObject.SetActive(true);
            this.feedDirector.Play();
        }
    }

    public void OnFeed(float val)
    {
        StopFx(netStruggleFx);
        StopFx(netBrokenFx);
        this.feedDirector.Stop();
        
        this.emoji.gameObject.SetActive(true);
        
        if (val > 0.0f)
        {
            feedImg.sprite = happySprite;
            // Prefixes the localized text with a TextMeshPro colour tag; for example, opaque green
            // gives "<#00FF00FF>".
            chanceText.text = "<#" + ColorUtility.ToHtmlStringRGBA(chanceUpColor) + ">" + ChanceUpText;
        }
        else if (val < 0.0f)
        {
            feedImg.sprite = sadSprite;
            chanceText.text = "<#" + ColorUtility.ToHtmlStringRGBA(chanceDownColor) + ">" + ChanceDownText;

        }
        else
        {
            // A value of exactly zero shows the neutral sprite with no text.
            feedImg.sprite = neutralSprite;
            chanceText.text = string.Empty;
        }

        this.feedDirector.Play();

    }

    private void StopFx(ParticleSystem[] systems)
    {
        // An empty array does nothing.
        foreach (var system in systems)
        {
            system.Stop();
        }
    }

    private void PlayFx(ParticleSystem[] systems)
    {
        foreach (var system in systems)
        {
            system.Play();
        }
    }
}
