// Stand-in for Unity's UI (UnityEngine.UI, and CanvasGroup in UnityEngine): plain data, with the
// clamping of Image.fillAmount, CanvasGroup.alpha and Slider.value. Written from the game's
// callers; not Unity.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        float _alpha = 1f;
        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        float _fill = 1f;
        public float fillAmount { get => _fill; set => _fill = Mathf.Clamp01(value); }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
    }

    public class RawImage : Graphic
    {
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    // value stays within minValue..maxValue, rounded when wholeNumbers; changing a bound or
    // wholeNumbers re-clamps it.
    public class Slider : Behaviour
    {
        float min, max = 1f, v;
        bool whole;
        public float minValue { get => min; set { min = value; Set(v); } }
        public float maxValue { get => max; set { max = value; Set(v); } }
        public bool wholeNumbers { get => whole; set { whole = value; Set(v); } }
        public float value { get => whole ? Mathf.Round(v) : v; set => Set(value); }
        void Set(float input)
        {
            float n = Mathf.Clamp(input, min, max);
            v = whole ? Mathf.Round(n) : n;
        }
    }
}
