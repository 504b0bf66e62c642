/*
 * Shows a player's level as text and updates it from the player's level-change stream while
 * enabled. The subscription lives in one disposable container that is cleared before every
 * resubscribe, so SetPlayer swaps the source stream.
 */
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UnityEngine;

public class LevelUI : MonoBehaviour
{
  [NotNull]
  [SerializeField]
  private TextMeshProUGUI levelText;

  [NotNull]
  [SerializeField]
  private PlayerReference player;

  private readonly CompositeDisposable compositeDisposable = new();

  private void Awake() { }

  private void Start()
  {
    OnLevelChanged(player.Level);
  }

  private void OnEnable()
  {
    // Clearing first keeps repeated enables from stacking duplicate subscriptions.
    compositeDisposable.Clear();
    player.OnLevelChanged.AsObservable().Subscribe(OnLevelChanged).AddTo(compositeDisposable);
  }

  private void OnDisable()
  {
    compositeDisposable.Clear();
  }

  public void SetPlayer(PlayerReference playerReference)
  {
    player = playerReference;
    compositeDisposable.Clear();
    player.OnLevelChanged.AsObservable().Subscribe(OnLevelChanged).AddTo(compositeDisposable);
    OnLevelChanged(player.Level);
  }

  public void OnLevelChanged(int level)
  {
    levelText.text = level.ToString();
  }
}
