// Stand-in for the Unity engine's UI module (UnityEngine.UI): Text, Image, Slider.
namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
    public Color color = Color.white;
}

public class Text : Graphic
{
    public string text = "";
}

public class Image : Graphic
{
    public Sprite sprite;
}

public class Slider : MonoBehaviour
{
    float _min, _max = 1f, _value;
    public float minValue { get => _min; set { _min = value; this.value = _value; } }
    public float maxValue { get => _max; set { _max = value; this.value = _value; } }
    public float value { get => _value; set => _value = Mathf.Clamp(value, _min, _max); }
}
