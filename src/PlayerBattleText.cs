/*
 * Pops floating combat text for one player, placed over that player's character. Damage, heal and
 * cast events from the player visual become commands joined on that player's lane in the visual
 * system. Each command spawns pooled text prefabs and then waits timeToShowBattleText. Update
 * keeps this object placed by projecting the character's center from the world camera into the UI
 * camera. All subscriptions go into one composite, which is cleared on disable.
 */
using JetBrains.Annotations;
using Networking;
using Sirenix.OdinInspector;
using System.Linq;
using UniRx;
using UnityEngine;

public class PlayerBattleText : MonoBehaviour {
    [NotNull] [SerializeField] private BattleTextUI damagePrefab;
    [NotNull] [SerializeField] private BattleTextUI healPrefab;
    [NotNull] [SerializeField] private BattleTextUI criticalPrefab;
    [NotNull] [SerializeField] private BattleTextUI firstStrikePrefab;
    [NotNull] [SerializeField] private BattleTextUI attackUpPrefab;
    [NotNull] [SerializeField] private PlayerVisual player;
    [NotNull] [SerializeField] private Transform descriptionParent;
    [NotNull] [SerializeField] private CharacterRuntimeDictionary characters;
    [SerializeField] private Vector3 offset;
    /// <summary>
    /// Hidden in the inspector but still serialized, so a stored value overrides the 0.1 second
    /// default.
    /// </summary>
    [HideInInspector] [SerializeField] private float timeToShowBattleText = 0.1f;

    readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

    private void OnEnable() {
        player.OnTakeDamage.AsObservable()
        .Subscribe(TakeDamage)
        .AddTo(compositeDisposable);

        player.OnHeal.AsObservable()
        .Subscribe(OnHealed)
        .AddTo(compositeDisposable);

        var loadout = player.AbilityLoadout;
        // Without an ability loadout, only damage and heal text are wired, and no cast text
        // appears.
        if(loadout is null) {
            return;
        }

        loadout.OnCast.AsObservable()
        .Subscribe(Cast)
        .AddTo(compositeDisposable);
     }

    private void OnDisable() {
        compositeDisposable.Clear();
    }


    static Vector3 WorldToScreenPosition(Vector3 worldPosition) {
        // Projects the world point to screen pixels with the world camera. It then takes the point
        // 1 unit along the UI camera's ray through that pixel, which places the text in front of
        // the UI camera.
        Vector2 screenPosition = Singleton<CameraManager>.Instance.GetCamera(GameStateManager.eScene.World).WorldToScreenPoint(worldPosition);
        return Singleton<CameraManager>.Instance.UICamera.ScreenPointToRay(screenPosition).GetPoint(1f);
    }

    public void TakeDamage(PlayerActionTakeDamage damage) {
        // Zero damage shows nothing and queues no command.
        if(damage.Damage != 0) {
            // The command is joined on this player's lane, taken from PlayerEntityVisual, rather
            // than on a shared lane.
            var lane = PlayerEntityVisual.GetLaneForPlayer(player.PlayerId);
            Singleton<Boot>.Instance.VisualSystem.Join(
                CommandLibrary.Commands.Sequence(
                    CommandLibrary.Commands.Do(() => {
                        // Each tag spawns its own text. A hit tagged Critical and FirstStrike
                        // shows a critical number, a first-strike label and a plain number. A null
                        // or empty tag list shows one plain damage number.
                        if(damage.BuffTags != null && damage.BuffTags.Count > 0) {
                            foreach(var buffTag in damage.BuffTags) {
                                switch(buffTag) {
                                    case BuffTag.Critical:
                                        SpawnBattleText(criticalPrefab, damage.Damage);
                                    break;
                                    case BuffTag.FirstStrike:
                                        // First strike shows its label with no number, followed by
                                        // the normal damage number.
                                        SpawnBattleText(firstStrikePrefab);
                                        SpawnBattleText(damagePrefab, damage.Damage);
                                    break;
                                    // Bonus reuses the critical prefab, so it looks the same as a
                                    // critical hit.
                                    case BuffTag.Bonus:
                                        SpawnBattleText(criticalPrefab, damage.Damage);
                                    break;
                                    default:
                                    SpawnBattleText(damagePrefab, damage.Damage);
                                    break;
                                }
                            }
                        } else {
                            SpawnBattleText(damagePrefab, damage.Damage);
                        }
                    }),
                    CommandLibrary.Commands.WaitForSeconds(timeToShowBattleText)
                ),
                lane
            );
        }
    }

    private void SpawnBattleText(BattleTextUI prefab, int damage) {
        // Scale and both positions are reset after spawning, so each text starts at the origin of
        // descriptionParent at unit scale.
        var obj = PoolManager.Spawn(prefab.transform, Vector3.zero, Quaternion.identity, descriptionParent).GetComponent<RectTransform>();
        obj.localScale = Vector3.one;
        obj.localPosition = Vector3.zero;
        obj.anchoredPosition = Vector3.zero;
        obj.GetComponent<BattleTextUI>().ShowDamage(damage);
    }

    private void SpawnBattleText(BattleTextUI prefab) {
        var obj = PoolManager.Spawn(prefab.transform, Vector3.zero, Quaternion.identity, descriptionParent).GetComponent<RectTransform>();
        obj.localScale = Vector3.one;
        obj.localPosition = Vector3.zero;
        obj.anchoredPosition = Vector3.zero;
        obj.GetComponent<BattleTextUI>().Show();
    }

    public void OnHealed(int healAmount) {
        if(healAmount != 0) {
            var lane = PlayerEntityVisual.GetLaneForPlayer(player.PlayerId);
            Singleton<Boot>.Instance.VisualSystem.Join(
                CommandLibrary.Commands.Sequence(
                    CommandLibrary.Commands.Do(() => {
                        // Heal text is parented to this object rather than to descriptionParent.
                        var obj = PoolManager.Spawn(healPrefab.transform, Vector3.zero, Quaternion.identity, transform).GetComponent<RectTransform>();
                        obj.localScale = Vector3.one;
                        obj.localPosition = Vector3.zero;
                        obj.anchoredPosition = Vector3.zero;
                        obj.GetComponent<BattleTextUI>().ShowDamage(healAmount);
                    }),
                    CommandLibrary.Commands.WaitForSeconds(timeToShowBattleText)
                ),
                lane
            );
        }
    }

    public void Cast(EffectModifiers modifiers) {
        var lane = PlayerEntityVisual.GetLaneForPlayer(player.PlayerId);
        Singleton<Boot>.Instance.VisualSystem.Join(
            CommandLibrary.Commands.Sequence(
                CommandLibrary.Commands.Do(() => {
                    // Only AttackUp produces text and other tags are ignored. A null tag list
                    // still queues the wait.
                    if(modifiers.BuffTags != null) {
                        foreach(var buffTag in modifiers.BuffTags) {
                            switch(buffTag) {
                                case BuffTag.AttackUp:
                                    SpawnBattleText(attackUpPrefab);
                                    break;
                                default:
                                    break;                                      
                            }
                        }
                    }
                }),
                CommandLibrary.Commands.WaitForSeconds(timeToShowBattleText)
            ),
            lane
        );
    }

    [Button]
    private void TestHeal() {
        // Inspector buttons that feed a fixed 30 through the normal damage and heal handlers.
        OnHealed(30);
    }

    [Button]
    private void TestDamage() {
        TakeDamage(new PlayerActionTakeDamage { Damage = 30});
    }

    private void Update() {
        // Runs every frame. While the character isn't found, the text keeps its last position.
        var character = characters.Get(player.PlayerId);
        if(character != null) {
            Vector3 position = character.GetPosition(LocationType.Center);
            // offset is added after projection, so it applies in the UI camera's space rather than
            // in world units.
            transform.position = WorldToScreenPosition(position) + offset;
        }
    }
}
