/*
 * Draws one block from NGUI sprites and a label: a colour sprite chosen per colour, an outline
 * shown while the block is dragged, and three fixed depth sets that decide stacking. The
 * controller reaches it through its scale and outline loops and through BlockObject.SetDepth.
 */
using UnityEngine;

public class BlockMesh : MonoBehaviour
{
    [SerializeField]
    private UILabel m_TextObj;
    [SerializeField]
    private UI2DSprite m_OutLine;
    [SerializeField]
    private UI2DSprite m_MiniOutLine;
    [SerializeField]
    private UI2DSprite m_Line;
    [SerializeField]
    private UI2DSprite m_ColorObj;

    [SerializeField]
    private BlockColor.BlockColorEnum m_Color;

    private BlockColor.BlockColorEnum m_NowColor;
    public BlockColor.BlockColorEnum NowColor { get { return m_NowColor; } }

    public virtual void SetText(string r, string g, string b)
    {
        // NGUI colour markup puts each value on its own line in red, green and blue, and [-]
        // closes each colour.
        m_TextObj.text = string.Format("[FF0000FF]{0}[-]\n[00FF00FF]{1}[-]\n[0000FFFF]{2}[-]", r, g, b);
    }
    public virtual void SetColor(BlockColor.BlockColorEnum color)
    {
        // None gets a fixed dark tint; every other colour is drawn white, so the sprite shows its
        // own colours.
        m_ColorObj.sprite2D = BlockColor.GetColorSprite(color);
        m_Color = color;
        if (color == BlockColor.BlockColorEnum.None)
        {
            m_ColorObj.color = new Color(41.0f / 255.0f, 39.0f / 255.0f, 64.0f / 255.0f);
        }
        else
        {
            m_ColorObj.color = Color.white;
        }
    }
    public void ShowOutLine(bool enable)
    {
        // Hiding touches only the outline; after showing it, the line and colour sprites always
        // end active.
        m_OutLine.gameObject.SetActive(enable);
        if (enable)
        {
            m_Line.gameObject.SetActive(false);
            m_ColorObj.gameObject.SetActive(false);
            m_Line.gameObject.SetActive(true);
            m_ColorObj.gameObject.SetActive(true);
        }
    }
    public void SetDepth(int level)
    {
        // Each level keeps outline under line under colour, and a higher level draws above a lower
        // one; any other value leaves the depths as they were.
        switch (level)
        {
            case 0:
                m_OutLine.depth = 0;
                m_Line.depth = 2;
                m_ColorObj.depth = 3;
                break;
            case 1:
                m_OutLine.depth = 5;
                m_Line.depth = 7;
                m_ColorObj.depth = 8;
                break;
            case 2:
                m_OutLine.depth = 10;
                m_Line.depth = 12;
                m_ColorObj.depth = 13;
                break;
        }
    }
    public void SetBlockImgScale(float scale)
    {
        Vector3 scaleVec = transform.localScale;
        scaleVec.x = scale;
        scaleVec.y = scale;
        transform.localScale = scaleVec;
    }
}
