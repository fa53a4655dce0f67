/*
 * Hint cell on the 78-unit grid; ShowHint restarts its alpha tween from the beginning on every
 * call.
 */
using UnityEngine;

public class BlockObject_Hint : BlockObject
{
    [SerializeField]
    protected TweenAlpha m_HintTween;
    protected override void CalcPosition()
    {
        Vector2 pos = m_Position;
        pos *= GlobalDefine.NormalBlockSize;

        transform.localPosition = pos;
    }

    public void ShowHint()
    {
        m_HintTween.ResetToBeginning();
        m_HintTween.tweenFactor = 0;
        m_HintTween.PlayForward();
    }
    
}
