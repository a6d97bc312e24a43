// Stand-in for UnityEngine.Canvas: sorting layer and the camera of the canvas, kept as set.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public Camera worldCamera { get; set; }
    }
}
