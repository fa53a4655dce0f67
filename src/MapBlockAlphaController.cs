/*
 * Shows a colour preview over a map cell: a real colour shows its sprite at 75% opacity, while
 * None and ColorEnumMax clear the sprite and hide the image.
 */
using UnityEngine;

public class MapBlockAlphaController : MonoBehaviour
{
    [SerializeField]
    protected UI2DSprite m_AlphaImg;
    public void SetAlphaColor(BlockColor.BlockColorEnum color)
    {
        if (color == BlockColor.BlockColorEnum.None || color == BlockColor.BlockColorEnum.ColorEnumMax)
        {
            m_AlphaImg.sprite2D = null;
            SetEnable(false);
        }
        else
        {
            if( m_AlphaImg.gameObject.activeSelf == false )
            {
                SetEnable(true);
            }
            m_AlphaImg.color = new Color(1.0f, 1.0f, 1.0f, 0.75f);
            m_AlphaImg.sprite2D = BlockColor.GetColorSprite(color);
        }
    }

    public void SetEnable(bool enable)
    {
        // With no image assigned the call does nothing.
        if (m_AlphaImg != null)
        {
            m_AlphaImg.gameObject.SetActive(enable);
        }
        
    }


}
