/*
 * Empty asset whose instances act as keys in the UI transform registry.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "UI/UIType")]
public class UIType : ScriptableObject
{
    
}
