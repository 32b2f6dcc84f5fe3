// Plain stand-in for the Unity engine, which can't be had here: the UI components the scripts set. It draws nothing.
namespace UnityEngine.UI {
    public class Graphic : Behaviour {
        public Color color = Color.white;
    }

    public class Text : Graphic {
        public string text = "";
    }

    public class Image : Graphic {
        public Sprite sprite;
    }

    public class Slider : Behaviour {
        float value_;
        public float value { get => value_; set => value_ = Mathf.Clamp(value, 0f, 1f); }
    }
}
