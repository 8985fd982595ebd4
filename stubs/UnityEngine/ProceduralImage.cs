// Stand-in for Procedural UI Image (UnityEngine.UI.ProceduralImage): an Image whose rounded shape
// comes from a modifier component; nothing is drawn, so it behaves as a plain Image.
namespace UnityEngine.UI.ProceduralImage
{
    [DisallowMultipleComponent]
    public class ProceduralImage : Image { }

    [RequireComponent(typeof(ProceduralImage)), DisallowMultipleComponent]
    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        /// <summary>The corner radii (top-left, top-right, bottom-right, bottom-left) for the rect.</summary>
        public abstract Vector4 CalculateRadius(Rect imageRect);
    }
}
