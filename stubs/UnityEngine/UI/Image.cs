// Stand-in for Unity's UnityEngine.UI.Image (engine not available here): keeps sprite, colour and fill amount.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        float mFillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return mFillAmount; }
            set { mFillAmount = Mathf.Clamp01(value); }
        }
    }
}
