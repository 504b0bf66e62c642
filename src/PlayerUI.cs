using TMPro;
using UniRx;
using UnityEngine;

/// <summary>
/// Shows one character's name and level, as on a nameplate.
/// </summary>
public class PlayerUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI nameText;

    [SerializeField]
    private TextMeshProUGUI levelText;

    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

    public void SetPlayer(PlayerEntity playerEntity)
    {
        // Drops the previous character's level updates, since pooled nameplates are reused.
        compositeDisposable.Clear();

        nameText.text = playerEntity.PlayerName;

        OnLevelChanged(playerEntity.Level);
        playerEntity.OnLevelChanged.AsObservable().Subscribe(OnLevelChanged).AddTo(compositeDisposable);
    }

    private void OnLevelChanged(int level)
    {
        levelText.text = level.ToString();
    }

    private void OnDestroy()
    {
        compositeDisposable.Clear();
    }
}
