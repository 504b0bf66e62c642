/*
 * An asset that maps each animation state to timeline data, using Odin serialization so the
 * dictionary can be saved and edited.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;



using Sirenix.OdinInspector;
using Sirenix.Serialization;


[CreateAssetMenu(menuName = "CharacterAnimationDictionary")]
public class CharacterAnimationDictionary : SerializedScriptableObject
{
    public Dictionary<AnimationState, TimelineData> AnimationDictionary = new Dictionary<AnimationState, TimelineData>();
}
