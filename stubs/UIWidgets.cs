// Stand-in for the UI widget library: the widgets keep the values the scripts give them, and a
// tween moves its value between from and to while it is enabled.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UISprite : MonoBehaviour
{
    public Color color;
    public float fillAmount;
}

public class TweenAlpha : MonoBehaviour
{
    public float from = 1f;
    public float to = 1f;
    public float duration = 1f;
    /// <summary>The alpha now.</summary>
    public float value;

    private float factor;
    private float direction = 1f;

    void Update()
    {
        factor = Mathf.Clamp(factor + direction * Time.deltaTime / duration, 0f, 1f);
        value = from + (to - from) * factor;
    }

    public void PlayForward() => direction = 1f;
    public void PlayReverse() => direction = -1f;
}

public class TweenScale : MonoBehaviour { }
