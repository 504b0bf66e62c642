/*
 * Keeps one pooled banner per spawn point while its wave is alive, and turns banner clicks or
 * character engagement into an attack request. A battle starts only while the player is in the
 * world and world input is allowed. A locked spawn point raises its error message instead. The
 * indicator methods show or hide every registered spawn point indicator.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class SpawnContextManager : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private Transform spawnBannerPrefab;
    [NotNull]
    [SerializeField]
    private CharacterRuntimeDictionary characters;
    [NotNull]
    [SerializeField]
    private GameEventString gameEventMovePlayerToAttackCharacter;
    [NotNull]
    [SerializeField]
    private GameEventErrorMessage gameEventErrorMessage;
    [NotNull]
    [SerializeField]
    private SpawnPointIndicatorRuntimeSet spawnPointIndicatorRuntimeSet;

    /// <summary>
    /// Banners keyed by spawn point; entries are added on spawn and removed on despawn.
    /// </summary>
    private Dictionary<SpawnPoint, SpawnPointBanner> spawnPointBanners = new Dictionary<SpawnPoint, SpawnPointBanner>();
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    public void OnWaveSpawned(SpawnPoint spawnPoint)
    {
        // A repeated spawn for the same point keeps the existing banner.
        if (!spawnPointBanners.ContainsKey(spawnPoint))
        {
            SpawnPointBanner banner = PoolManager.Spawn(spawnBannerPrefab, Vector3.zero, Quaternion.identity, transform)
                .GetComponent<SpawnPointBanner>();

            spawnPointBanners.Add(spawnPoint, banner);
            banner.SetContext(spawnPoint, OnBattle);
        }
    }

    public void OnWaveDespawned(SpawnPoint spawnPoint)
    {
        if (spawnPointBanners.TryGetValue(spawnPoint, out SpawnPointBanner spawnPointBanner))
        {
            // Kill returns the banner to the pool, so the entry is removed right after.
            spawnPointBanner.Kill();
            spawnPointBanners.Remove(spawnPoint);
        }
    }

    public void EngageCharacter(string characterId)
    {
        CharacterVisual characterVisual = characters.Get(characterId);

        if (characterVisual == null)
        {
            return;
        }

        // Only enemies start a battle by id. Other character types are ignored.
        if (characterVisual.CharacterType == CharacterType.Enemy)
        {
            OnBattle(characterVisual);   
        }
    }

    private void OnBattle(SpawnPoint spawnPoint)
    {
        // Ignored outside the world view or while world input is blocked.
        if (!Singleton<GameStateManager>.Instance.IsInWorld || !Singleton<CameraManager>.Instance.AllowWorldInput)
        {
            return;
        }
        
        if (!spawnPoint.IsLocked)
        {
            // The point is clicked before the attack event, which carries the wave boss's instance
            // id.
            spawnPoint.OnClick();
            CharacterVisual characterVisual = spawnPoint.GetWaveBossCharacter();
            gameEventMovePlayerToAttackCharacter.Raise(characterVisual.InstanceId);
        }
        else
        {
            gameEventErrorMessage.Raise(spawnPoint.LockedErrorMessage);
        }

    }

    private void OnBattle(CharacterVisual character)
    {
        // Characters with no SpawnPoint parent do nothing.
        SpawnPoint spawnPoint = character.GetComponentInParent<SpawnPoint>();

        if (spawnPoint != null)
        {
            OnBattle(spawnPoint);
        }
    }

    [UsedImplicitly]
    public void ShowSpawnPointIndicators()
    {
        foreach (SpawnPointIndicator indicator in spawnPointIndicatorRuntimeSet.Items)
        {
            indicator.Show();
        }
    }

    [UsedImplicitly]
    public void HideSpawnPointIndicators()
    {
        foreach (SpawnPointIndicator indicator in spawnPointIndicatorRuntimeSet.Items)
        {
            indicator.Hide();
        }
    }
}
