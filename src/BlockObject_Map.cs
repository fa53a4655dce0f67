/*
 * Map cell on the 78-unit grid whose pointer handlers do nothing, so presses never reach a
 * controller.
 */
using UnityEngine;

public class BlockObject_Map : BlockObject
{
    protected override void CalcPosition()
    {
        Vector2 pos = m_Position;
        pos *= GlobalDefine.NormalBlockSize;

        transform.localPosition = pos;
    }

    public override void OnPointerDown()
    {
    }
    public override void OnPointerUp()
    {
    }
}
