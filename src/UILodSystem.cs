/*
 * Ten times a second, sets each registered UILod visible when the local player's character lies
 * within that element's distance threshold, and invisible otherwise. ShowUILod and HideUILod
 * toggle a flag; while the flag is off, all elements are forced invisible. Ticks are skipped while
 * no local player id is set or no character is registered for that id.
 */
using JetBrains.Annotations;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class UILodSystem : UnityEngine.MonoBehaviour
{
    [NotNull]
    [SerializeField] private UILodRuntimeSet runtimeSet = null;
    [NotNull]
    [SerializeField] private CharacterRuntimeDictionary characters = null;
    
    private bool showLodUI = true;
    private CompositeDisposable compositeDisposable = new CompositeDisposable();
    void OnEnable()
    {
        compositeDisposable.Clear();
        // Sample throttles the per-frame update stream to at most one tick per 0.1 seconds,
        // emitting the latest frame in each window.
        this.UpdateAsObservable()
                    .Sample(System.TimeSpan.FromSeconds(0.1f))
                    .Subscribe((_) =>
        {
            var localPlayerId = GameData.Instance.GamePlayerId;
            if (string.IsNullOrEmpty(localPlayerId))
            {
                return;
            }

            var characterVisual = characters.Get(localPlayerId);
            if (null == characterVisual)
            {
                return;
            }

            for (int i = 0; i < runtimeSet.Items.Count; i++)
            {
                var uiLod = runtimeSet.Items[i];
                // Skips destroyed entries that are still listed.
                if (uiLod)
                {
                    if (showLodUI)
                    {
                        float distanceSquared = (characterVisual.transform.position - uiLod.GetWorldPosition()).sqrMagnitude;
                        // Squared distances avoid a square root. With a threshold of 10, an
                        // element 8 units away gives 64 < 100 and is shown. A threshold of 0 hides
                        // the element at any distance.
                        bool isVisible = distanceSquared < uiLod.distanceThreshold * uiLod.distanceThreshold;

                        uiLod.SetIsVisible(isVisible);
                    }
                    else
                    {
                        uiLod.SetIsVisible(false);
                    }
                }
            }
        }).AddTo(compositeDisposable);
    }

    void OnDisable()
    {
        compositeDisposable.Clear();
    }

    public void ShowUILod()
    {
        showLodUI = true;
    }

    public void HideUILod()
    {
        showLodUI = false;
    }
}
