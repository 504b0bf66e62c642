/*
 * Runs the pet setup popup in four modes: info, pre-battle, victory and defeat. Each Show method
 * first calls Init, which resets store players, shows the popup, initialises every entry row and
 * draws total stats. It then applies its own extras. Victory and defeat load their timeline into
 * the shared banner director before playing it, and victory also raises the respawn event. Hide
 * stops the timelines and hides the banners, buttons and popup.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class PetSetupUI : MonoBehaviour
{
    [NotNull]
    [SerializeField] private UIPopup popup;
    [NotNull]
    [SerializeField] private PlayableDirector bannerDirector;
    [NotNull]
    [SerializeField] private PlayableDirector closeDirector;
    [NotNull]
    [SerializeField] private PlayableDirector levelUpDirector;
    [NotNull]
    [SerializeField] private PlayableAsset victoryTimeline;
    [NotNull]
    [SerializeField] private PlayableAsset defeatTimeline;
    [NotNull]
    [SerializeField] private GameObject victoryBanner;
    [NotNull]
    [SerializeField] private GameObject defeatBanner;
    [NotNull]
    [SerializeField] private Button closeButton;
    [NotNull]
    [SerializeField] private Button battleButton;
    [NotNull]
    [SerializeField] private Button backButton;
    
    [NotNull]
    [SerializeField] private PetStatsUI stats;
    /// <summary>
    /// Every row is initialised on each show; a row whose reference holds no pet hides itself.
    /// </summary>
    [SerializeField] private PetSetupEntryUI[] entries;
    [SerializeField] private GameEvent gameEventRespawnAfterVictory;
    
    public void ShowPetSetupInfo()
    {
        Init();
        closeDirector.Play();
    }
    
    public void ShowPetSetupPrebattle()
    {
        Init();
        backButton.gameObject.SetActive(true);
        battleButton.gameObject.SetActive(true);
    }

    public void ShowPetSetupVictory()
    {
        Init();
        // The banner director is shared by victory and defeat, so the timeline must be assigned
        // before Play.
        bannerDirector.playableAsset = victoryTimeline;
        bannerDirector.Play();
        gameEventRespawnAfterVictory.Raise();
        closeDirector.Play();
    }

    public void ShowPetSetupDefeat()
    {
        Init();
        bannerDirector.playableAsset = defeatTimeline;
        bannerDirector.Play();
        closeDirector.Play();
    }

    private void Init()
    {
        Singleton<Boot>.Instance.GameStore.ResetPlayers();
        popup.Show();
        foreach (var petSetupEntryUi in entries)
        {
            petSetupEntryUi.Init();
        }
        stats.InitTotalStats();
    }

    /// <summary>
    /// Turns every mode-specific button and banner back off, so the next Show starts from a hidden
    /// state.
    /// </summary>
    public void Hide()
    {
        stats.Hide();
        bannerDirector.Stop();
        closeDirector.Stop();
        levelUpDirector.Reset();
        victoryBanner.gameObject.SetActive(false);
        defeatBanner.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);
        battleButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
        popup.Hide();
    }

    /// <summary>
    /// Reset before Play restarts the level-up timeline even while it is already playing.
    /// </summary>
    public void OnLevelUp()
    {
        levelUpDirector.Reset();
        levelUpDirector.Play();
    }
}
