/*
 * A pooled button that follows a character and, when clicked, taps that character and passes it to
 * a callback the caller supplies. ForceShow can set the distance at which its UILod shows it to
 * 100 and later restore the value read at Awake; without a UILod, ForceShow does nothing.
 * SetContext must run before a click, and Kill clears the references and listeners before handing
 * the icon to PoolManager.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class CrewContextIcon : MonoBehaviour
{
    private readonly float showDistanceThreshold = 100f;

    [NotNull]
    [SerializeField]
    private CharacterRuntimeDictionary characters;

    [NotNull]
    [SerializeField]
    private Button button;

    [NotNull]
    [SerializeField]
    private FollowTransform follow;

    private Action<CharacterVisual> onClick;

    private CharacterVisual character;

    private float defaultDistanceThreshold;

    private UILod lod;

    private void Awake()
    {
        this.lod = this.GetComponent<UILod>();
        // The threshold captured here is the value that ForceShow(false) restores.
        defaultDistanceThreshold = this.lod != null ? this.lod.distanceThreshold : showDistanceThreshold;
    }

    public void SetContext(string characterId, Action<CharacterVisual> OnClick)
    {
        this.onClick = OnClick;
        // Listeners are replaced rather than added, so a reused icon fires only its latest
        // callback.
        this.button.onClick.RemoveAllListeners();
        this.button.onClick.AddListener(this.OnContextClick);
        this.character = this.characters.Get(characterId);
        this.follow.Target = this.character.transform;
    }

    public void Kill()
    {
        this.follow.Target = null;
        this.character = null;
        this.onClick = null;
        this.button.onClick.RemoveAllListeners();
        PoolManager.Despawn(this.transform);
    }

    public void ForceShow(bool alwaysShow)
    {
        if (lod)
        {
            lod.distanceThreshold = alwaysShow ? showDistanceThreshold : defaultDistanceThreshold;
        }
    }

    private void OnContextClick()
    {
        // Restores the default threshold first, then taps the followed object if it has an
        // ITappable, then passes the character on.
        ForceShow(false);
        this.follow.Target.GetComponent<ITappable>()?.Tap();
        this.onClick?.Invoke(this.character);
    }
}
