/*
 * On each enable, the button is clickable only while the local social user is authenticated.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class GPGSButtonUi : MonoBehaviour
{
    
    [NotNull]
    [SerializeField]
    private Button button;

    private void OnEnable()
    {
        button.interactable = Social.localUser.authenticated;
    }
}
