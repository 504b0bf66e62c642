/*
 * Highlights an enemy crew member: SetCharacter plays the HUD timeline from the start and forces
 * that character's context icon visible, and Clear rewinds the timeline and releases the icon of
 * the character it remembered.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Playables;

public class CrewContextUI : MonoBehaviour {
    [NotNull] [SerializeField] private CharacterRuntimeDictionary characters = null;
    [NotNull] [SerializeField] private CrewContextRuntimeDictionary crewContexts = null;
    [NotNull] [SerializeField] private PlayableDirector directorShowHudCrew = null;

    /// <summary>
    /// Set only by SetCharacter; Clear uses it to undo ForceShow on the right icon.
    /// </summary>
    private CharacterVisual targetCharacter;

    public void Clear() {
        directorShowHudCrew.time = 0;
        directorShowHudCrew.Stop();
        directorShowHudCrew.Evaluate();
        if (targetCharacter) {
            crewContexts.Get(targetCharacter.InstanceId)?.ForceShow(false);
            targetCharacter = null;
        }
    }

    public void SetCharacter(string characterId) {
        CharacterVisual character = characters.Get(characterId);
        if (null == character) return;
        // Non-enemies are ignored, leaving the timeline and any current target unchanged.
        if (!PlayerEntityState.PlayerEntities[characterId].IsEnemy) return;
        directorShowHudCrew.time = 0;
        directorShowHudCrew.Play();
        targetCharacter = character;
        crewContexts.Get(characterId)?.ForceShow(true);
    }
}
