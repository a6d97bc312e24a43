// Stand-in for Unity's renderers: sorting, sprite, colour, size and line points kept as plain state.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[0];

        public void SetPositions(Vector3[] positions) => this.positions = (Vector3[])positions.Clone();
    }
}
