// Stand-in for NGUI (Tasharen) tweens: UITweener, TweenAlpha, TweenScale and TweenPosition.
// No animation over time: playing sets the end value at once, ResetToBeginning the start value.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Style style = Style.Once;
    public float duration = 1f;

    [SerializeField] private float m_factor = 0f;

    // Where the tween stands, 0 (start) to 1 (end); setting it does not move anything.
    public float tweenFactor
    {
        get { return m_factor; }
        set { m_factor = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }

    public void PlayForward()
    {
        m_factor = 1f;
        Sample(1f);
    }

    public void Play()
    {
        PlayForward();
    }

    public void ResetToBeginning()
    {
        m_factor = 0f;
        Sample(0f);
    }

    // Applies the value at factor (0 = from, 1 = to).
    protected abstract void Sample(float factor);
}

// The alpha of the widget on the same object.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Sample(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.alpha = from + (to - from) * factor;
    }
}

// transform.localScale.
public class TweenScale : UITweener
{
    public Vector3 from = new Vector3(1f, 1f, 1f);
    public Vector3 to = new Vector3(1f, 1f, 1f);

    protected override void Sample(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}

// transform.localPosition.
public class TweenPosition : UITweener
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.zero;

    protected override void Sample(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}
