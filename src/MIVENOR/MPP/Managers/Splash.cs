/*
 * A loading screen that instantiates its manager prefabs one per frame at startup, showing the
 * percentage done as text and spinning an icon every frame. Other code shows or hides it through
 * StartLoading and LoadCompleted.
 */
namespace MIVENOR.MPP.Managers
{

    using UnityEngine;
    using UnityEngine.UI;

    using System.Collections;
    
    public class Splash : Singleton<Splash>
    {
        [SerializeField]
        private Text loading;

        [SerializeField]
        private Image loadingIcon;

        [SerializeField]
        private GameObject[] managerPrefabs;

        readonly WaitForEndOfFrame wait = new WaitForEndOfFrame();

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, and the first wait lets the frame end
        /// before any prefab is created.
        /// </summary>
        private IEnumerator Start()
        {
            yield return wait;

            if (managerPrefabs == null) yield break;

            for (int i = 0; i < managerPrefabs.Length; ++i)
            {
                Instantiate(managerPrefabs[i]);
                // Progress counts finished prefabs, so with 4 prefabs the text reads 25%, 50%, 75%
                // and 100%.
                UpdateLoading((float)(i + 1) / managerPrefabs.Length);

                yield return wait;
            }

        }

        public void UpdateLoading(float progress)
        {
            if (loading != null)
            {
                // The cast truncates, so a progress of 0.999 shows 99%.
                loading.text = string.Format("{0}%", (int)(progress * 100f));
            }
        }

        private void Update()
        {
            if(loadingIcon != null)
            {
                // The icon turns a fixed amount each frame, so its spin speed follows the frame
                // rate.
                loadingIcon.transform.Rotate(Vector3.forward, 10f);
            }
        }

        public void LoadCompleted()
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        public void StartLoading()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
