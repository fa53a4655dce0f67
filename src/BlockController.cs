/*
 * Manages one puzzle piece built from pooled block objects. It places, scales and recentres the
 * piece, and forwards drag presses to the GameManager by piece id. It tests each block against map
 * cells with raycasts and animates the piece back to its recorded home position.
 * InitializeController hands the prefab and parent to the pool and hides its objects, so it comes
 * before any block is created. Blocks are then addressed by index from 0 to BlockCount() - 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockController : MonoBehaviour
{
    /// <summary>
    /// Piece id, -1 until InitializeController sets it; every GameManager callback below passes it
    /// to say which piece acted.
    /// </summary>
    [SerializeField]
    protected int m_id = -1;
    public int id { get { return m_id; } private set { m_id = value; } }

    /// <summary>
    /// Tag given to blocks by CreateBlockAtPosition and ChangeTag; while null or empty, a new block
    /// keeps its prefab tag.
    /// </summary>
    protected string m_tag;

    protected GameManager m_gameManager;
    /// <summary>
    /// Set on pointer down and cleared on pointer up; while set, both pointer handlers still run
    /// after SetMoveEnable(false), so a drag already started can finish.
    /// </summary>
    protected bool m_isTouched = false;

    protected bool m_canMove = true;
    /// <summary>
    /// Piece colour; blocks created with colour None take this value.
    /// </summary>
    public BlockColor.BlockColorEnum m_Color;
    /// <summary>
    /// Holds this piece's block objects; BlockCount is its active count, and every per-block loop
    /// here walks indices 0 to that count minus one.
    /// </summary>
    protected GameObjectPool m_BlockPool = new GameObjectPool();

    protected bool m_isEnable = true;
    public bool IsEnable { get { return m_isEnable; } }

    protected Vector2 m_OrgPosition = Vector2.zero;

    /// <summary>
    /// Reused result list: CheckRaycast clears and returns this same instance, so a list returned
    /// earlier changes on the next call.
    /// </summary>
    protected List<MapBlockAlphaController> m_mapAlphaControllerList = new List<MapBlockAlphaController>();

    /// <summary>
    /// Handle of the running return animation, or null when none runs; SetPosition and
    /// MoveToZeroPosition stop it before moving the piece.
    /// </summary>
    protected Coroutine m_nowMoveCoroutine = null;


    /// <summary>
    /// A null objectParentTarget makes this controller's own transform the pool parent; returns
    /// this so setup calls can be chained.
    /// </summary>
    public BlockController InitializeController(int id, string tag, GameObject blockObjectPrefab, Transform objectParentTarget = null)
    {
        m_id = id;
        m_tag = tag;

        m_BlockPool.Initialize(blockObjectPrefab, objectParentTarget ?? transform);
        DisableAllBlocks();

        return this;
    }

    // Tag 만 변경하고싶을때 사용함
    public void ChangeTag(string tag)
    {
        m_tag = tag;
        // Only blocks active now are retagged; blocks created later get m_tag from
        // CreateBlockAtPosition.
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            m_BlockPool.Get(i).tag = m_tag;
        }
    }

    public BlockController SetGameManager(GameManager manager)
    {
        m_gameManager = manager;

        return this;
    }

    public BlockController SetMoveEnable(bool isEnable)
    {
        m_canMove = isEnable;
        return this;
    }

    public BlockController DisableAllBlocks()
    {
        m_BlockPool.DisableAllObjects();
        return this;
    }

    public BlockController SetColor(BlockColor.BlockColorEnum color)
    {
        m_Color = color;

        return this;
    }

    public BlockColor.BlockColorEnum GetColor()
    {
        return m_Color;
    }

    public void SetPosition(Vector3 position)
    {

        // Stopping the return animation first keeps it from overwriting this position on its next
        // frame.
        if (m_nowMoveCoroutine != null)
        {
            StopCoroutine(m_nowMoveCoroutine);
            m_nowMoveCoroutine = null;
        }

        transform.localPosition = position;
    }

    /// <summary>
    /// Call once the piece rests where it belongs; MoveToZeroPosition later slides back to this
    /// point, with z dropped because m_OrgPosition is a Vector2.
    /// </summary>
    public void SetOrgPositionNow()
    {
        m_OrgPosition = transform.localPosition;
    }

    /// <summary>
    /// Scales the whole piece in x and y and keeps z; SetBlockScale instead scales each block's
    /// mesh inside the piece.
    /// </summary>
    public BlockController SetScale(float scale)
    {
        Vector3 scaleVec = transform.localScale;
        scaleVec.x = scale;
        scaleVec.y = scale;
        transform.localScale = scaleVec;

        return this;
    }

    public void SetBlockScale(float scale)
    {
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            m_BlockPool.GetDirectComponent<BlockMesh>(i).SetBlockImgScale(scale);
        }
    }

    public BlockController SetOutLineShow(bool isShow)
    {
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            m_BlockPool.GetDirectComponent<BlockMesh>(i).ShowOutLine(isShow);
        }

        return this;
    }

    /// <summary>
    /// Offset in local units; it goes through SetPosition, so it also cancels a running return
    /// animation.
    /// </summary>
    public void MovePosition(float x, float y)
    {
        Vector3 pos = transform.localPosition;
        pos.x += x;
        pos.y += y;
        SetPosition(pos);
    }

    public void SetPositionToNearMapBlock(Vector3 targetPosition)
    {
        //0번 블록은 무조건 손가락과 가장 가까우므로, top 블록에 맞추도록 한다.

        int len = BlockCount();
        // With no blocks there is no anchor block, so the piece is not moved.
        if( len <= 0)
        {
            return;
        }

        // Shifts the whole piece by the world-space gap between block 0 and the target, so block 0
        // lands on the target and the others keep their offsets; piece at (10,0), block 0 at
        // (12,1) and target (20,5) give (18,4).
        Vector3 offset = transform.position;
        offset += targetPosition - m_BlockPool.Get(0).transform.position;
        transform.position = offset;
        
    }

    public void PlayParticleAllBlock()
    {
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            m_BlockPool.GetDirectComponent<BlockObject>(i).PlayParticle();
        }
    }

    /// <summary>
    /// _x and _y are grid cells that the block's CalcPosition scales to local units. With the
    /// default index -1 the block takes the index equal to the active count, so successive calls
    /// fill 0, 1, 2 and so on.
    /// </summary>
    public BlockObject CreateBlockAtPosition(int _x, int _y, BlockColor.BlockColorEnum color = BlockColor.BlockColorEnum.None, int _indexID = -1)
    {
        if (_indexID == -1)
        {
            _indexID = BlockCount();
        }

        BlockObject block = m_BlockPool.GetDirectComponent<BlockObject>(_indexID);
        block.gameObject.SetActive(true);
        // A colour of None here means the block takes the piece colour.
        block.SetId(_indexID).SetController(this).SetPosition(_x, _y).SetColor(color == BlockColor.BlockColorEnum.None ? m_Color : color);


        // ColorEnumMax marks a moved block: it gets MovedBlockTag ahead of m_tag, and
        // CheckRaycastToMap treats hits on such blocks as blocking.
        if (color == BlockColor.BlockColorEnum.ColorEnumMax)
        {
            block.tag = GlobalDefine.MovedBlockTag;
        }
        else if (string.IsNullOrEmpty(m_tag) == false)
        {
            block.tag = m_tag;
        }

        return block;
    }

    /// <summary>
    /// Recentres the grid positions on the midpoint of their bounding box: blocks at (0,0) and
    /// (2,1) give min (0,0), max (2,1) and shift (-1,-0.5), ending at (-1,-0.5) and (1,0.5). Even
    /// extents therefore leave half-cell coordinates.
    /// </summary>
    public void MakeCentering()
    {
        Vector2 max;
        Vector2 min;

        int count = BlockCount();
        if (count <= 0)
        {
            return;
        }

        min = max = m_BlockPool.GetDirectComponent<BlockObject>(0).Position;

        for (int i = 1; i < count; ++i)
        {
            Vector2 pos = m_BlockPool.GetDirectComponent<BlockObject>(i).Position;
            if (pos.x < min.x)
            {
                min.x = pos.x;
            }
            if (pos.x > max.x)
            {
                max.x = pos.x;
            }

            if (pos.y < min.y)
            {
                min.y = pos.y;
            }
            if (pos.y > max.y)
            {
                max.y = pos.y;
            }
        }
        // Negated midpoint of the bounding box, added to every block below.
        Vector2 target = -(max + min) / 2;

        for (int i = 0; i < count; ++i)
        {
            BlockObject block = m_BlockPool.GetDirectComponent<BlockObject>(i);
            Vector2 offset = block.Position + target;
            block.SetPosition(offset.x, offset.y);
        }
    }

    public int BlockCount() { return m_BlockPool.ActiveCount(); }

    /// <summary>
    /// Returns only when moving is off and no drag is under way. Without a GameManager it still
    /// marks the piece touched but changes no visuals. Otherwise the manager is told, the outline
    /// shows, depth 2 lifts the piece over others, and the tag becomes BlockTag.
    /// </summary>
    public virtual void OnBlockPointerDown()
    {
        if (m_canMove == false && m_isTouched == false)
        {
            return;
        }


        m_isTouched = true;

        if (m_gameManager != null)
        {
            m_gameManager.OnPieceMoveStart(m_id);
            SetOutLineShow(true).SetBlocksDepth(2);
            ChangeTag(GlobalDefine.BlockTag);
        }
    }

    public virtual void OnBlockPointerUp()
    {
        if (m_canMove == false && m_isTouched == false)
        {
            return;
        }

        m_isTouched = false;
        if (m_gameManager != null)
        {
            // The manager's answer decides the visuals: true plays particles and drops the depth
            // to 1; false only hides the outline and leaves depth 2 until MoveToZeroPosition sets
            // 0.
            if (m_gameManager.OnPieceMoveEnd(m_id) == true)
            {
                PlayParticleAllBlock();
                SetBlocksDepth(1).SetOutLineShow(false);
            }
            else
            {
                SetOutLineShow(false);
            }
        }
    }

    /// <summary>
    /// Field presses only forward the id; they keep no touch state and change no visuals.
    /// </summary>
    public virtual void OnFieldBlockPointerDown()
    {
        if (m_gameManager != null)
        {
            m_gameManager.OnFieldBlockDown(m_id);
        }
    }

    public virtual void OnFieldBlockPointerUp()
    {
        if (m_gameManager != null)
        {
            m_gameManager.OnFieldBlockUp(m_id);
        }
    }

    /// <summary>
    /// Each block passes the level to BlockMesh.SetDepth, where only 0, 1 and 2 change anything.
    /// </summary>
    public BlockController SetBlocksDepth(int level)
    {
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            m_BlockPool.GetDirectComponent<BlockObject>(i).SetDepth(level);
        }

        return this;
    }

    /// <summary>
    /// Stores the flag and passes it to each block's input switch; field blocks also recolour
    /// themselves.
    /// </summary>
    public BlockController SetBlockEnable(bool enable)
    {
        m_isEnable = enable;
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            m_BlockPool.GetDirectComponent<BlockObject>(i).SetEnable(enable);
        }

        return this;
    }

    /// <summary>
    /// result is true only when every block's own map check passes, and zero blocks give true with
    /// an empty list. A block's map cell is still collected when its own check failed.
    /// </summary>
    public List<MapBlockAlphaController> CheckRaycast(out bool result)
    {
        m_mapAlphaControllerList.Clear();

        result = true;
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            bool checkValue = false;
            MapBlockAlphaController mbAlphaController = m_BlockPool.GetDirectComponent<BlockObject>(i).CheckRaycastToMap(out checkValue);
            if (checkValue == false)
            {
                result = false;
            }

            if (mbAlphaController != null)
            {
                m_mapAlphaControllerList.Add(mbAlphaController);
            }
        }

        return m_mapAlphaControllerList;
    }
    /// <summary>
    /// Stops at the first block that fails; true when all pass or when there are no blocks.
    /// </summary>
    public bool CheckGameEndRaycast()
    {
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            if (m_BlockPool.GetDirectComponent<BlockObject>(i).CheckRaycastToMovedBlock() == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Looks up a MapBlockAlphaController on each of this piece's pooled objects and clears it with
    /// None, which hides its image.
    /// </summary>
    public void ResetMapAlpha()
    {
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            m_BlockPool.GetDirectComponent<MapBlockAlphaController>(i).SetAlphaColor(BlockColor.BlockColorEnum.None);
        }
    }

    /// <summary>
    /// Replacing a running animation leaves only one coroutine moving the transform.
    /// </summary>
    public void MoveToZeroPosition(System.Action callback)
    {
        if (m_nowMoveCoroutine != null)
        {
            StopCoroutine(m_nowMoveCoroutine);
        }

        m_nowMoveCoroutine = StartCoroutine(MoveToZeroPosition_Coroutine(callback));
    }

    IEnumerator MoveToZeroPosition_Coroutine(System.Action callback)
    {
        float countTime = 0.0f;
        Vector2 currentPos = transform.localPosition;
        Vector2 currentScale = transform.localScale;
        Vector2 targetScale = new Vector2(0.35f, 0.35f);
        // Duration grows with distance at 5000 units per second: 500 units takes 0.1 s, and a zero
        // distance skips the loop and snaps at once.
        float targetTime = Vector3.Distance(currentPos, m_OrgPosition) / 5000; //거리에 따른 속도로 갱신

        while (countTime < targetTime)
        {
            // The factor uses the time before this frame's increment, so it stays below 1 inside
            // the loop. Position is snapped after the loop, while scale keeps its last value near
            // 0.35.
            transform.localPosition = Vector2.Lerp(currentPos, m_OrgPosition, countTime / targetTime);
            transform.localScale = Vector2.Lerp(currentScale, targetScale, countTime / targetTime);
            countTime += Time.deltaTime;

            yield return null;
        }

        transform.localPosition = m_OrgPosition;
        m_nowMoveCoroutine = null;
        // Depth 0 is set once home, and the callback runs last so it sees the final state.
        SetBlocksDepth(0);

        if (callback != null)
        {
            callback();
        }
    }

    public void MakeBlockPop()
    {
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            m_BlockPool.GetDirectComponent<BlockObject>(i).MakeBlockPop();
        }
    }

    public void MakeBlockUnPop()
    {
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            m_BlockPool.GetDirectComponent<BlockObject>(i).MakeBlockUnPop();
        }
    }

    /// <summary>
    /// Returns -1 when there are no blocks, otherwise the smallest xy world distance from the
    /// pointer to any block. Distances are not negative, so a negative minimumValue only marks that
    /// none has been seen yet.
    /// </summary>
    public float GetNearValueOfPointer(Vector2 pointer)
    {
        float minimumValue = -1.0f;
        for (int i = 0, max = BlockCount(); i < max; ++i)
        {
            float value = m_BlockPool.GetDirectComponent<BlockObject>(i).GetDistanceOfPoint(pointer);
            if (value < 0.0f)
            {
                value = -value;
            }

            if (minimumValue < 0.0f)
            {
                minimumValue = value;
            }
            else if (value < minimumValue)
            {
                minimumValue = value;
            }
        }
        return minimumValue;
    }

    /// <summary>
    /// The TweenScale is added and set up once (1.5 to 1 over 0.33 s, played once) and reused
    /// later. Resetting it with a factor of 0 restarts each hint from the enlarged scale.
    /// </summary>
    public void ShowHintAni()
    {
        TweenScale tws = gameObject.GetComponent<TweenScale>();
        if( tws == null)
        {
            tws = gameObject.AddComponent<TweenScale>();
            tws.from = new Vector3(1.5f, 1.5f, 1.5f);
            tws.to = new Vector3(1, 1, 1);
            tws.style = UITweener.Style.Once;
            tws.duration = 0.33f;
        }

        tws.ResetToBeginning();
        tws.tweenFactor = 0;
        tws.PlayForward();
    }
}
