/*
 * Shows a countdown of turns until a character enrages: Show replays the toEnrage timeline and
 * either displays the remaining turn count with a flash or, at turn zero, shows the enrage icon
 * and raises the enrage event. Hide deactivates the object and resets Turn to -1.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;

public class EnrageCounter : MonoBehaviour {
    [SerializeField] private int countDown = 5;
    [NotNull] [SerializeField] private ToolTip toolTip;
    [NotNull] [SerializeField] private PlayableDirector toEnrage = null;
    [NotNull] [SerializeField] private PlayableDirector enrageFlash = null;
    [NotNull] [SerializeField] private TextMeshProUGUI counter = null;
    [NotNull] [SerializeField] private GameObject enrageIcon = null;
    [NotNull] [SerializeField] private GameEvent gameEventCharacterEnrage = null;
    [NotNull] [SerializeField] private ErrorMessage toolTipText;

    public int Turn => turn;
    /// <summary>
    /// -1 means no countdown is shown.
    /// </summary>
    private int turn = -1;

    public void Show(int turn) {
        // With countDown 5, turn 6 is still shown and turn 7 hides the counter.
        if (turn > countDown + 1) {
            Hide();
            return;
        }

        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }

        // Reset before Play so the timeline restarts from its beginning on each call.
        toEnrage.Reset();
        toEnrage.Play();
        this.turn = turn;
        if (turn != 0) {
            enrageFlash.Play();
            counter.text = turn.ToString();
            enrageIcon.SetActive(false);
        }
        else {
            enrageIcon.SetActive(true);
            gameEventCharacterEnrage.Raise();
        }
    }

    public void Hide() {
        turn = -1;
        if (gameObject.activeSelf) {
            gameObject.SetActive(false);
        }
    }

    public void ShowToolTip() {
        // The ErrorMessage is used only for its two localization ids, fetched as title and body.
        var title = Singleton<LocalizationManager>.Instance.GetLocalizedText(toolTipText.ErrorTitleId);
        var description = Singleton<LocalizationManager>.Instance.GetLocalizedText(toolTipText.ErrorBodyId);
        toolTip.ShowText(title, description);
        toolTip.SetTargetPosition(this.rectTransform());
    }
}
