// Stand-in for Unity's UnityEngine API: Behaviour, a component that can be enabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                bool live = !destroyed && gameObject != null && gameObject.activeInHierarchy && awoken;
                isEnabled = value;
                if (live) Lifecycle.SetEnabled(this, value);
            }
        }

        internal void SetEnabledSilently(bool value) => isEnabled = value;

        public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject.activeInHierarchy;
    }
}
