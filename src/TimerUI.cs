using System;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// This class is responsible for a timer UI component.
/// Most important methods:
/// <see cref="SetTimeLeftInSeconds(float)"/>: should be used to start a timer.
/// <see cref="StartTimer"/>: Make the timer start decreasing.
/// <see cref="StopTimer"/>: Pause the timer.
/// </summary>
public class TimerUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI timerText;

    [SerializeField]
    private UnityEngine.UI.Slider slider;

    [SerializeField]
    private bool invertSlider;

    // Variables / Fields
    private bool isCountingDown;
    private float timeLeft;
    private float totalDuration;

    // Events
    /// <summary>
    /// This event triggers when the <see cref="timeLeft"/> reaches 0 while the timer is running.
    /// The timer stops afterwards, so it triggers once per <see cref="StartTimer"/> call.
    /// </summary>
    public UnityEvent OnTimerCompleted = new UnityEvent();

    /// <summary>
    /// Sets the time in the timer and automatically converts it to a user-friendly form on the user interface
    /// in the relevant text field.
    /// </summary>
    public float TimeLeft {
        get => timeLeft;
        private set {
            timeLeft = value;
            // Rounds up so any fraction still shows as a full second: 0.2 left displays as 1s, and
            // the text reads 0s only once the value reaches zero or below.
            long seconds = (long)Math.Ceiling(timeLeft);

            if (timerText != null) {
                timerText.text = TimeFormatter.GetMostSignificantValuesFromRawTime(seconds);
            }
        }
    }

    /// <summary>
    /// Sets the <see cref="timeLeft"/>.
    /// Must be called before <see cref="StartTimer"/>.
    /// Must be called if <see cref="timeLeft"/> is less than 0.
    /// </summary>
    /// <param name="seconds">The seconds to set the timer with.</param>
    public void SetTimeLeftInSeconds(float seconds)
    {
        TimeLeft = seconds;
    }

    public void SetTimeLeftInSeconds(float seconds, float totalTime)
    {
        TimeLeft = seconds;
        totalDuration = totalTime;

        if (slider != null) {
            // The slider shows the remaining share of the total: 30 of 60 seconds gives 0.5.
            slider.value = seconds / totalDuration;
            if (invertSlider) {
                slider.value = 1 - slider.value;
            }
        }
    }

    /// <summary>
    /// Start decreasing the <see cref="timeLeft"/>.
    /// </summary>
    public void StartTimer()
    {
        isCountingDown = true;
    }

    /// <summary>
    /// Stops the timer from decreasing the <see cref="timeLeft"/>.
    /// </summary>
    public void StopTimer()
    {
        isCountingDown = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (isCountingDown)
        {
            // This goes through the TimeLeft setter, so the text is refreshed on every frame the
            // timer runs.
            TimeLeft -= Time.deltaTime;

            if (slider != null) {
                // Uses the total from the last two-argument SetTimeLeftInSeconds call, which the
                // one-argument overload leaves as it was.
                slider.value = TimeLeft / totalDuration;
                if (invertSlider) {
                    slider.value = 1 - slider.value;
                }
            }

            if (TimeLeft <= 0)
            {
                // The value is clamped to zero and counting stops before the event fires. The
                // display never shows a negative value, and a listener may call
                // SetTimeLeftInSeconds and StartTimer to restart at once.
                TimeLeft = 0;
                isCountingDown = false;
                OnTimerCompleted.Invoke();
            }
        }
    }
}
