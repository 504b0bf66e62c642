/*
 * Ordered steps played one per tap; onlyDisplayInWorld makes ShowNarrative wait for the World
 * scene.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Ftue/FtueNarrativeTextSequence")]
public class FtueNarrativeTextSequence : SerializedScriptableObject
{
    public List<FtueNarrativeText> NarrativeTexts = new List<FtueNarrativeText>();
    public bool onlyDisplayInWorld = true;
}
