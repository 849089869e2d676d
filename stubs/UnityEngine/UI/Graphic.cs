// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic (engine not available here): keep a colour, draw nothing.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        Color mColor = new Color(1f, 1f, 1f, 1f);

        public virtual Color color
        {
            get { return mColor; }
            set { mColor = value; }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }
}
