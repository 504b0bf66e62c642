/*
 * Holds the player's first-time-user-experience state and keeps it in step with the game server.
 * LoadDatabase fetches progress and rebuilds the Ftue list, disabled story triggers, pending board
 * triggers and gem tooltip records. Initialize then starts each Ftue and loads local PlayerPrefs
 * flags. Later calls send progress to the server and write the reply into the same collections.
 * Board triggers move from pending (boardTriggers) to shown (ftueBoardTriggerId) to dismissed
 * (activatedBoardTriggers) until UpdateFtueBoardProgress reports them. Dialogs, tooltips and masks
 * are requested by raising the serialized GameEvent assets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Networking;
using NetworkMessages;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UniRx;
using UnityEngine;

[CreateAssetMenu(menuName = "Ftue/FtueCollection")]
public class FtueCollection : SerializedScriptableObject
{
    /// <summary>
    /// Runtime Ftue objects for the rest of the game; rebuilt from ftueLookup's values at the end
    /// of each LoadDatabase.
    /// </summary>
    [ShowInInspector] private ReactiveCollection<Ftue> ftues = new ReactiveCollection<Ftue>();
    [ShowInInspector] private ReactiveCollection<AbilityScriptableObject> ftueGemToolTipTriggeredAbilities = new ReactiveCollection<AbilityScriptableObject>();
    [ShowInInspector] private ReactiveCollection<MatchEffectsObject> ftueGemToolTipTriggeredMatchEffects = new ReactiveCollection<MatchEffectsObject>();

    [NotNull] [SerializeField] private GameEventString gameEventFtueDisableTrigger;
    [NotNull] [SerializeField] private GameEvent gameEventHideFtueDialog;
    [NotNull] [SerializeField] private GameEventFtue gameEventFtueShowDialog;
    [NotNull] [SerializeField] private GameEventString gameEventShowToolTipGem;

    /// <summary>
    /// Cache of PlayerPrefs flags for the keys in allFtuePlayerPrefKey, where a stored int of 1
    /// means true; empty until Initialize replaces it with a new dictionary.
    /// </summary>
    [ShowInInspector] private ReactiveDictionary<string, bool> ftuePlayerPrefsRecord = new ReactiveDictionary<string, bool>();
    [NotNull] [SerializeField] private List<string> allFtuePlayerPrefKey = new List<string>();

    public ReactiveCollection<Ftue> Ftues => this.ftues;
    
    public List<MatchEffectsObject> AllMatchEffects => this.allMatchEffects;
    [NotNull] [SerializeField] private List<MatchEffectsObject> allMatchEffects = new List<MatchEffectsObject>();
    /// <summary>
    /// Match effects triggered together: reaching any member of a group marks every member of that
    /// group.
    /// </summary>
    [NotNull] [SerializeField] private List<List<MatchEffectsObject>> matchEffectGroups = new List<List<MatchEffectsObject>>();
    public ReactiveCollection<AbilityScriptableObject> FtueGemToolTipTriggeredAbilities => this.ftueGemToolTipTriggeredAbilities;
    public ReactiveCollection<MatchEffectsObject> FtueGemToolTipTriggeredMatchEffects => this.ftueGemToolTipTriggeredMatchEffects;
    public ReactiveDictionary<string, bool> FtuePlayerPrefsRecord => ftuePlayerPrefsRecord;
    public List<string> AllFtuePlayerPrefKey => allFtuePlayerPrefKey;

    public bool HasBoardTriggers => boardTriggers.Count > 0;
    public IList<string> BoardTriggers => boardTriggers;
    /// <summary>
    /// disabledTriggers mirrors the story triggers the server has disabled; boardTriggers are board
    /// triggers still to show; activatedBoardTriggers were shown and dismissed but not yet
    /// reported.
    /// </summary>
    private List<string> disabledTriggers = new List<string>();
    private List<string> boardTriggers = new List<string>();
    private List<string> activatedBoardTriggers = new List<string>();

    public UnityEventString OnFtueComplete { get; } = new UnityEventString();

    /// <summary>
    /// Keyed by FtueId and kept across LoadDatabase calls, so a reload updates the StatusProperty
    /// of existing Ftue objects rather than replacing them.
    /// </summary>
    private readonly Dictionary<string, Ftue> ftueLookup = new Dictionary<string, Ftue>();

    /// <summary>
    /// string.Empty means no story trigger is active, which UpdateActiveTrigger uses to skip
    /// disabling.
    /// </summary>
    private string ftueActiveTriggerId = string.Empty;
    public string FtueBoardTriggerId => ftueBoardTriggerId;
    private string ftueBoardTriggerId = string.Empty;
    
    public bool IsFtueToolTipActive => isFtueToolTipActive;
    private bool isFtueToolTipActive = false;

    private string ShopOpenedFirstTimePlayerPrefKey = "ShopOpenedFirstTimePlayerPrefKey";
    private BoolReactiveProperty IsShopOpenedFirstTime = new BoolReactiveProperty(false);
    
    
    /// <summary>
    /// Applies the whole server response before emitting a single Unit, so Initialize sees the
    /// loaded data only when called after that value arrives.
    /// </summary>
    public IObservable<Unit> LoadDatabase()
    {
        return GameServer.GetPlayerService().RequestFtues()
            .ContinueWith(message =>
            {
                var ftuesResponse = (FtueProgressInfoResponse)message.Payload;

                // disabled triggers
                activatedBoardTriggers.Clear();
                // Unreported board activations are dropped, and the server's lists replace the
                // local ones wholesale, so repeated loads do not accumulate entries.
                disabledTriggers.Clear();
                disabledTriggers.AddRange(ftuesResponse.DisabledTriggers);

                // board triggers
                boardTriggers.Clear();
                boardTriggers.AddRange(ftuesResponse.BoardTriggers);

                // FTUE Gem Tooltip
                ftueGemToolTipTriggeredAbilities.Clear();
                // Ids are resolved through the game store into fresh collections that replace the
                // fields; Clear resets the old instances first, so holders of the old reference
                // see them emptied.
                ftueGemToolTipTriggeredAbilities = ftuesResponse.TriggeredAbilities
                    .Select(abiltyId => Boot.Instance.GameStore.GetAbilityScript(abiltyId)).ToReactiveCollection();
                ftueGemToolTipTriggeredMatchEffects.Clear();
                ftueGemToolTipTriggeredMatchEffects = ftuesResponse.TriggeredMatchedEffects
                        .Select(effectId => Boot.Instance.GameStore.GetMatchEffects(effectId)).ToReactiveCollection();

                // disable FTUE story triggers
                foreach (var triggerId in ftuesResponse.DisabledTriggers)
                    gameEventFtueDisableTrigger.Raise(triggerId);

                // update ftues
                ftues.Clear();
                // A record with an FTUE asset reuses or creates its Ftue and sets the server
                // status; a null asset drops the entry. FTUEs absent from the response keep their
                // previous entry.
                foreach (var playerFtueData in ftuesResponse.ProgressionInfo)
                {
                    var ftueScriptableObject = Boot.Instance.FtueSystem.GetFtue(playerFtueData.FtueId);

                    // add ftue to lookup
                    if (ftueScriptableObject != null)
                    {
                        Ftue ftue; 

                        if (ftueLookup.TryGetValue(playerFtueData.FtueId, out ftue))
                        {
                            ftue.StatusProperty.Value = playerFtueData.Status;
                        }
                        else
                        {
                            ftue = new Ftue(ftueScriptableObject, this);
                            ftue.StatusProperty.Value = playerFtueData.Status;
                            ftueLookup.Add(playerFtueData.FtueId, ftue);
                        }
                    }
                    else
                    {
                        ftueLookup.Remove(playerFtueData.FtueId);
                    }
                }

                ftues.Clear();
                ftues.AddRange(ftueLookup.Values);

                return Observable.ReturnUnit();
            });
    }


    public void Initialize()
    {
        foreach (var ftue in ftues)
        {
            ftue.Initialize();
        }

        foreach (var triggerId in disabledTriggers)
            gameEventFtueDisableTrigger.Raise(triggerId);


        ftuePlayerPrefsRecord =
            allFtuePlayerPrefKey.ToDictionary(key => key, key => PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) == 1)
                .ToReactiveDictionary();
    }

    public void Initialize(string ftueId)
    {
        if (ftueLookup.ContainsKey(ftueId)) ftueLookup[ftueId].Initialize();
    }

    public void UpdateFtueAbilityProgress(AbilityScriptableObject ability)
    {
        GameServer.GetPlayerService().RequestFtueTriggeredAbility(ability.Guid)
            .Subscribe((message) =>
            {
                // if not already added, add here
                if (!this.ftueGemToolTipTriggeredAbilities.Contains(ability))
                {
                    this.ftueGemToolTipTriggeredAbilities.Add(ability);
                }
            });
    }
    
    public void UpdateFtueMatchEffectProgress(MatchEffectsObject matchEffect)
    {
            bool effectInAnyGroup = false;

            if (!this.FtueGemToolTipTriggeredMatchEffects.Contains(matchEffect))
            {
                foreach (var group in this.matchEffectGroups)
                {
                    if (group.Contains(matchEffect))
                    {
                        this.ftueGemToolTipTriggeredMatchEffects.AddRange(group);
                        
                        Observable.WhenAll(group.Select(matchEffectObj =>
                                GameServer.GetPlayerService().RequestFtueTriggeredMatchEffect(matchEffectObj.Guid)))
                            .Subscribe();
                        effectInAnyGroup = true;
                    }
                }
                if (!effectInAnyGroup)
                {
                    this.ftueGemToolTipTriggeredMatchEffects.Add(matchEffect);
                }
            }
    }

    /// <summary>
    /// Sends the Ftue's current status. The reply's status is written to the lookup entry with the
    /// reply's id, and callback runs only if that entry exists.
    /// </summary>
    public void UpdateFtueProgress(Ftue ftue, Action callback = null)
    {
        GameServer.GetPlayerService().RequestFtueProgressUpdate(ftue.FtueScript.FtueId, ftue.Status)
            .Subscribe(message =>
            {
                var ftueProgressResponse = (FtueProgressUpdateResponse)message.Payload;

                if (ftueLookup.TryGetValue(ftueProgressResponse.FtueData.FtueId, out var ftueData))
                {
                    ftueData.StatusProperty.Value = ftueProgressResponse.FtueData.Status;
                    callback?.Invoke();
                }
            });
    }

    /// <summary>
    /// On a switch from A to B, B becomes active at once. A is disabled on the server unless
    /// already disabled, and is raised and added to disabledTriggers only when the reply arrives.
    /// Passing the current id does nothing.
    /// </summary>
    public void UpdateActiveTrigger(string triggerId)
    {
        if (ftueActiveTriggerId != triggerId)
        {
            if (ftueActiveTriggerId != string.Empty && !disabledTriggers.Contains(ftueActiveTriggerId))
            {
                // Copied because ftueActiveTriggerId changes before the reply callback runs.
                var previousTriggerId = ftueActiveTriggerId;
                GameServer.GetPlayerService().RequestFtueDisableTrigger(previousTriggerId).Subscribe(message =>
                {
                    gameEventFtueDisableTrigger.Raise(previousTriggerId);
                    disabledTriggers.Add(previousTriggerId);
                });
            }

            ftueActiveTriggerId = triggerId;
        }
    }

    /// <summary>
    /// Closes the board dialog and moves the active trigger from pending to activated, for
    /// UpdateFtueBoardProgress to report; no-op when none is active.
    /// </summary>
    public void RemoveBoardTrigger()
    {
        if (ftueBoardTriggerId != string.Empty)
        {
            gameEventHideFtueDialog.Raise();
            boardTriggers.Remove(ftueBoardTriggerId);
            activatedBoardTriggers.Add(ftueBoardTriggerId);
            ftueBoardTriggerId = string.Empty;
        }
    }

    /// <summary>
    /// Reports the activated triggers, then replaces the pending list with the server's ids and
    /// clears the activated list and active trigger.
    /// </summary>
    public void UpdateFtueBoardProgress()
    {
        GameServer.GetPlayerService().RequestFtueDisableBoardTriggers(activatedBoardTriggers)
            .Subscribe(message =>
            {
                var boardTriggersResponse = (FtueDisableBoardTriggersResponse)message.Payload;
                activatedBoardTriggers.Clear();

                boardTriggers.Clear();
                boardTriggers.AddRange(boardTriggersResponse.TriggerIds);

                ftueBoardTriggerId = string.Empty;
            });
    }

    /// <summary>
    /// Like UpdateFtueBoardProgress but sends no activations, so unreported ones are discarded.
    /// </summary>
    public void ClearFtueBoardProgress()
    {
        GameServer.GetPlayerService().RequestFtueBoardTriggers()
            .Subscribe(message =>
            {
                var boardTriggersResponse = (FtueBoardTriggersResponse)message.Payload;
                activatedBoardTriggers.Clear();
                boardTriggers.Clear();
                boardTriggers.AddRange(boardTriggersResponse.TriggerIds);

                ftueBoardTriggerId = string.Empty;
            });
    }

    /// <summary>
    /// Enrage and enrage-countdown data also raise the prompt mask with their MaskTransform and
    /// request a gem tooltip; other or missing data still shows the dialog, without one.
    /// </summary>
    public void SetActiveBoardTrigger(string playerEntityId, string triggerId, string gemId)
    {
        ftueBoardTriggerId = triggerId;
        var showToolTipOnGem = false;
        FtueBoardTriggerData ftueBoardTriggerData = Boot.Instance.FtueSystem.GetFtueBoardTriggerData(triggerId);
        if (ftueBoardTriggerData != null)
        {
            switch (ftueBoardTriggerData)
            {
                case FtueBoardEnrageTriggerData enrageTriggerData:
                    showToolTipOnGem = true;
                    this.gameEventUIShowFtuePromptMask.Raise(enrageTriggerData.MaskTransform);
                    break;

                case FtueBoardEnrageCountdownTriggerData enrageCountdownTriggerData:
                    showToolTipOnGem = true;
                    this.gameEventUIShowFtuePromptMask.Raise(enrageCountdownTriggerData.MaskTransform);
                    break;
                default:
                    // do nothing
                    break;
            }
        }

        gameEventFtueShowDialog.Raise(playerEntityId, ftueBoardTriggerId, gemId, showToolTipOnGem);
    }

    [NotNull] [SerializeField] private GameEventInt gameEventFtueShowItemDialog;
    /// <summary>
    /// Raises the item dialog for the slot and opens the board dialog directly through
    /// FtueNarrativeManager, passing false.
    /// </summary>
    public void SetActivateBoardItemTrigger(string playerEntityId, string triggerId, int itemSlot)
    {
        ftueBoardTriggerId = triggerId;
        
        gameEventFtueShowItemDialog.Raise(itemSlot);
        Singleton<FtueNarrativeManager>.Instance.ShowBoardDialog(playerEntityId, triggerId, false);
    }

    public void ShowFtueToolTipOnGem(string gemId)
    {
        gameEventShowToolTipGem.Raise(gemId);
        isFtueToolTipActive = true;
    }

    /// <summary>
    /// Only clears the flag; no hide event is raised.
    /// </summary>
    public void HideFtueToolTipOnGem()
    {
        isFtueToolTipActive = false;
    }
    
    /// <summary>
    /// Reads the cache, not PlayerPrefs; a key not in the record throws, as every key does before
    /// Initialize.
    /// </summary>
    public bool GetKey(string key)
    {
        return ftuePlayerPrefsRecord[key];
    }

    /// <summary>
    /// Writes 1 or 0 to PlayerPrefs and mirrors it in the record, adding the key if absent; returns
    /// val.
    /// </summary>
    public bool SetKey(string key, bool val = true)
    {
        PlayerPrefs.SetInt(key, val ? 1 : 0);

        ftuePlayerPrefsRecord[key] = val;

        return ftuePlayerPrefsRecord[key];
    }

    [NotNull] [SerializeField] private GameEventMask gameEventUIShowFtuePromptMask;
}
