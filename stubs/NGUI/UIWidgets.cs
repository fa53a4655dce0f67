// Stand-in for NGUI (Tasharen) widgets: UIWidget, UILabel, UISprite, UI2DSprite and UIPanel.
// Nothing is drawn: each widget keeps what is set on it (text, sprite, colour, depth, size, enabled).
// The values live in [SerializeField] fields so that Instantiate copies them, as Unity does.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] private Color m_color = Color.white;
    [SerializeField] private int m_depth = 0;
    [SerializeField] private int m_width = 100;
    [SerializeField] private int m_height = 100;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    // The colour's alpha (what TweenAlpha changes).
    public float alpha
    {
        get { return m_color.a; }
        set { m_color.a = value; }
    }

    public int depth
    {
        get { return m_depth; }
        set { m_depth = value; }
    }

    public int width
    {
        get { return m_width; }
        set { m_width = value; }
    }

    public int height
    {
        get { return m_height; }
        set { m_height = value; }
    }

    // No art to measure: the size stays as it is.
    public void MakePixelPerfect()
    {
    }
}

public class UILabel : UIWidget
{
    [SerializeField] private string m_text = "";

    // Kept as given, NGUI colour tags ("[FF0000FF]..[-]") included.
    public string text
    {
        get { return m_text; }
        set { m_text = value ?? ""; }
    }
}

public class UISprite : UIWidget
{
    [SerializeField] private string m_spriteName = "";

    public string spriteName
    {
        get { return m_spriteName; }
        set { m_spriteName = value; }
    }
}

public class UI2DSprite : UIWidget
{
    [SerializeField] private Sprite m_sprite2D;

    public Sprite sprite2D
    {
        get { return m_sprite2D; }
        set { m_sprite2D = value; }
    }
}

public class UIPanel : MonoBehaviour
{
    [SerializeField] private int m_depth = 0;

    public int depth
    {
        get { return m_depth; }
        set { m_depth = value; }
    }
}
