// Stand-in for Unity's UnityEngine API: renderers, which keep what is set on them.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] shared = new Material[1];
        private bool instanced;

        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public Material sharedMaterial { get => shared[0]; set => shared = new[] { value }; }
        public Material[] sharedMaterials { get => shared; set => shared = value; }

        public Material material
        {
            get
            {
                if (!instanced && shared[0] != null) shared[0] = Object.Instantiate(shared[0]);
                instanced = true;
                return shared[0];
            }
            set { shared = new[] { value }; instanced = true; }
        }

        public Material[] materials { get => shared; set => shared = value; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
        public bool isCustomRangeActive { get; set; }
        public int frontSortingOrder { get; set; }
        public int backSortingOrder { get; set; }
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
}
