// Plain stand-in for UnityEngine.RectTransform: a Transform whose anchored position is simply
// its local position's x and y (anchors and pivot are not modelled).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition => localPosition;
    }
}
