// Stand-in for Unity's UnityEngine API: renderers, which keep what is set on them.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public Material material { get; set; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public sealed class SpriteMask : Renderer { }

    /// <summary>
    /// This is the only member here, so it is also the default; Unity's default is None.
    /// </summary>
    public enum SpriteMaskInteraction { VisibleOutsideMask }
}
