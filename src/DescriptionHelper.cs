/*
 * Builds ability and trait descriptions by inserting a single effect value into a localized format
 * string as its {0} argument, optionally wrapped in a text style. Values of 100 or more are shown
 * with no decimals, smaller ones with one. The Animate variants count the shown value up over ten
 * ticks and return the subscription so a caller can stop it; when there is no value they write the
 * plain localized text at once and return an empty disposable.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UniRx;

public static class DescriptionHelper {
    public static string GetAbilityDescriptionForLevel(AbilityScriptableObject ability, int abilityLevel, TextStyle upgradedValueTextStyle = null) {
        // Only the first effect's value is used; with no effects or a null value the unformatted
        // localized text is returned.
        if (ability.EffectScriptable.Count > 0) {
            float? value = ability.EffectScriptable[0].GetEffectDescriptionValue(abilityLevel);
            if (value != null) {
                // For example 150.4 becomes "150" and 12.34 becomes "12.3".
                string format = value >= 100 ? "F0" : "F1";
                string formattedValue = ((float) value).ToString(format);
                if (upgradedValueTextStyle != null) formattedValue = upgradedValueTextStyle.ApplyTextStyleToText(formattedValue);
                // The localized text is expected to hold a {0} placeholder for the value.
                return string.Format(Singleton<LocalizationManager>.Instance.GetLocalizedText(ability.LocalizedAbilityDescriptionID), formattedValue);
            }
        }

        return Singleton<LocalizationManager>.Instance.GetLocalizedText(ability.LocalizedAbilityDescriptionID);
    }

    public static string GetTraitDescription(TraitObject trait, int level, int rating, TextStyle upgradedValueTextStyle = null) {
        string formattedText = Singleton<LocalizationManager>.Instance.GetLocalizedText(trait.LocalizedTraitDescriptionID);
        // The rating indexes EffectPowerPerRating directly; a rating at or past its count leaves
        // the text unformatted.
        if (rating < trait.EffectPowerPerRating.Count) {
            (TraitEffectScriptableObject effect, int currentBonus) effectPair = trait.EffectPowerPerRating[rating];
            float? value = effectPair.effect.GetEffectDescriptionValue(level);
            if (value != null) {
                string format = value >= 100 ? "F0" : "F1";
                string formattedValue = ((float) value).ToString(format);
                if (upgradedValueTextStyle != null)
                    formattedValue = upgradedValueTextStyle.ApplyTextStyleToText(formattedValue);
                formattedText = string.Format(formattedText, formattedValue);
            }
        }

        return formattedText;
    }

    public static IDisposable AnimateTraitDescriptionForLevel(TraitObject trait, int level, int rating, TextMeshProUGUI descriptionText, float animationTime,
        TextStyle upgradedValueTextStyle = null) {
        var descriptionId = trait.LocalizedTraitDescriptionID;
        var rangeNumbers = new List<string>();
        string localizedText = Singleton<LocalizationManager>.Instance.GetLocalizedText(descriptionId);
        if (rating < trait.EffectPowerPerRating.Count) {
            (TraitEffectScriptableObject effect, int currentBonus) effectPair = trait.EffectPowerPerRating[rating];
            float? value = effectPair.effect.GetEffectDescriptionValue(level);
            if (value != null) {
                string format = value >= 100 ? "F0" : "F1";
                // Ten steps from 55% to 100% of the value in 5% increments; a value of 20 gives
                // "11.0", "12.0" and so on up to "20.0".
                for (var i = 0; i < 10; i++) {
                    var newValue = (0.55f + i * 0.05f) * (float) value;
                    rangeNumbers.Add(newValue.ToString(format));
                }
            }
        }

        // Interval emits 0, 1, 2 and so on, one per tick, so the index maps straight into
        // rangeNumbers and Take(10) stops at the last entry; with animationTime 1 a value appears
        // every 0.1 s and the full value lands at 1 s.
        if (rangeNumbers.Count > 0) return Observable.Interval(TimeSpan.FromSeconds(animationTime / 10))
                                                    .Select(index => rangeNumbers[(int)index])
                                                    .Take(10)
                                                    .Subscribe(animatedValue => {
                                                         // The style is applied per tick so only the number
                                                         // is wrapped, not the whole sentence.
                                                         if (upgradedValueTextStyle != null)
                                                             animatedValue = upgradedValueTextStyle.ApplyTextStyleToText(animatedValue);
                                                         descriptionText.text = String.Format(localizedText, animatedValue);
                                                     });
        else descriptionText.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(trait.LocalizedTraitDescriptionID);

        return Disposable.Empty;
    }

    public static IDisposable AnimateAbilityDescriptionForLevel(AbilityScriptableObject ability, int abilityLevel, TextMeshProUGUI descriptionText, float animationTime,
        TextStyle upgradedValueTextStyle = null) {
        // Same scheme as the trait version, driven by the first effect of the ability.
        var descriptionId = ability.LocalizedAbilityDescriptionID;
        var rangeNumbers = new List<string>();
        string localizedText = Singleton<LocalizationManager>.Instance.GetLocalizedText(descriptionId);
        if (ability.EffectScriptable.Count > 0) {
            float? value = ability.EffectScriptable[0].GetEffectDescriptionValue(abilityLevel);
            if (value != null) {
                string format = value >= 100 ? "F0" : "F1";
                for (var i = 0; i < 10; i++) {
                    var newValue = (0.55f + i * 0.05f) * (float) value;
                    rangeNumbers.Add(newValue.ToString(format));
                }
            }
        }

        if (rangeNumbers.Count > 0) return Observable.Interval(TimeSpan.FromSeconds(animationTime / 10))
                                                    .Select(index => rangeNumbers[(int)index])
                                                    .Take(10)
                                                    .Subscribe(animatedValue => {
                                                         if (upgradedValueTextStyle != null)
                                                             animatedValue = upgradedValueTextStyle.ApplyTextStyleToText(animatedValue);
                                                         descriptionText.text = String.Format(localizedText, animatedValue);
                                                     });
        else descriptionText.text = localizedText;

        return Disposable.Empty;
    }
}
