// Stand-in for Unity's UI components: only what the game's scripts and the host use.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount;
    }

    public class Button : Component
    {
        public Action onClick;
    }
}
