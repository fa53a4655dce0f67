/*
 * Field variant of a block: 40-unit cells, presses sent to the field handlers, and a remembered
 * colour so disabling shows Disable_Block and enabling restores it.
 */
using UnityEngine;

public class BlockObject_Field : BlockObject
{
    private BlockColor.BlockColorEnum m_savedColor = BlockColor.BlockColorEnum.None;

    protected override void CalcPosition()
    {
        Vector2 pos = m_Position;
        pos *= GlobalDefine.FieldBlockSize;

        transform.localPosition = pos;
    }

    public override void OnPointerDown()
    {
        if (m_ParentController != null && m_CanInput == true)
        {
            m_ParentController.OnFieldBlockPointerDown();
            m_isPointerDown = true;
        }
        else
        {
            // A press with no controller or with input off goes to the first GameManager found in
            // the scene.
            FindObjectOfType<GameManager>().OnBlockFieldClicked();
        }
    }
    public override void OnPointerUp()
    {
        if (m_ParentController != null && m_isPointerDown == true)
        {
            m_ParentController.OnFieldBlockPointerUp();
            m_isPointerDown = false;
        }
    }

    public override BlockObject SetColor(BlockColor.BlockColorEnum color)
    {
        m_savedColor = color;
        return base.SetColor(color);
    }

    public override void SetEnable(bool enable)
    {
        base.SetEnable(enable);

        // Recolours only the mesh, so the saved colour and the alpha controller stay untouched.
        m_BlockMesh.SetColor(enable ? m_savedColor : BlockColor.BlockColorEnum.Disable_Block);
    }
}
