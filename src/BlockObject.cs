/*
 * One cell of a piece. It keeps a grid position and turns it into a local position, and passes
 * pointer presses to its owning BlockController. It casts rays along z to test map cells and moved
 * blocks, and can fly off under physics and be restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockObject : MonoBehaviour
{
    [SerializeField]
    protected BlockMesh m_BlockMesh;
    [SerializeField]
    protected List<BoxCollider> m_colliderList;
    /// <summary>
    /// Filled in Start with each collider's x size, only while the list is still null.
    /// </summary>
    protected List<float> m_colliderOrignalRadList;
    protected BlockController m_ParentController;

    protected bool m_isPointerDown;
    protected Vector2 m_Position = Vector2.zero;
    public Vector2 Position { get { return m_Position; } }
    protected int m_BlockId = -1;
    public int Id { get { return m_BlockId; } }
    protected bool m_CanInput = true;

    // Use this for initialization
    private void Start()
    {
        if (m_colliderOrignalRadList == null)
        {
            m_colliderOrignalRadList = new List<float>(m_colliderList.Count);
            for (int i = 0; i < m_colliderList.Count; ++i)
            {
                m_colliderOrignalRadList.Add(m_colliderList[i].size.x);
            }
        }

    }

    public BlockObject SetId(int id)
    {
        m_BlockId = id;
        return this;
    }

    /// <summary>
    /// The colour comes from the owning controller; a block without one reports None.
    /// </summary>
    public BlockColor.BlockColorEnum GetColor()
    {
        if (m_ParentController != null)
        {
            return m_ParentController.GetColor();
        }

        return BlockColor.BlockColorEnum.None;
    }

    public BlockObject SetController(BlockController parent)
    {
        m_ParentController = parent;
        return this;
    }

    public BlockObject SetPosition(float _x, float _y)
    {
        m_Position.x = _x;
        m_Position.y = _y;
        CalcPosition();

        return this;
    }

    public void ForceSetPosition(Vector2 pos)
    {
        transform.position = pos;
    }

    public virtual BlockObject SetColor(BlockColor.BlockColorEnum color)
    {
        m_BlockMesh.SetColor(color);
        // ColorEnumMax and None switch off the MapBlockAlphaController on this object, so that
        // component must be present.
        if (color == BlockColor.BlockColorEnum.ColorEnumMax || color == BlockColor.BlockColorEnum.None)
        {
            
            GetComponent<MapBlockAlphaController>().SetEnable(false);
        }
        return this;
    }

    /// <summary>
    /// Grid to local: 78 units per cell, so (2,-1) becomes (156,-78).
    /// </summary>
    protected virtual void CalcPosition()
    {
        Vector2 pos = m_Position;
        pos *= GlobalDefine.NormalBlockSize;

        transform.localPosition = pos;
    }

    /// <summary>
    /// m_isPointerDown records that a press was forwarded, so only the matching release goes on.
    /// Disabling input blocks new presses but not a pending release.
    /// </summary>
    public virtual void OnPointerDown()
    {
        if (m_ParentController != null && m_CanInput == true)
        {
            m_ParentController.OnBlockPointerDown();
            m_isPointerDown = true;
        }
    }

    public virtual void OnPointerUp()
    {
        if (m_ParentController != null && m_isPointerDown == true)
        {
            m_ParentController.OnBlockPointerUp();
            m_isPointerDown = false;
        }
    }

    public virtual void SetEnable(bool enable)
    {
        m_CanInput = enable;
    }

    public void SetDepth(int level)
    {
        m_BlockMesh.SetDepth(level);
    }

    public MapBlockAlphaController CheckRaycastToMap(out bool result)
    {
        bool hasMap = true;

        Vector3 pos = transform.position;

        // The ray starts one unit toward -z and runs toward +z, so it meets colliders behind and
        // at the block.
        RaycastHit[] hitList = Physics.RaycastAll(pos + Vector3.back, Vector3.forward);
        bool? raycastResult = null;

        MapBlockAlphaController mapAlphaController = null;

        for (int i = 0; i < hitList.Length; ++i)
        {
            Transform parentTransform = hitList[i].collider.transform.parent;
            if (parentTransform == null)
            {
                continue;
            }

            // Tags are read from the hit collider's parent. The last map hit supplies the
            // controller, and true is set only if no earlier hit forced false.
            if (string.Compare(parentTransform.tag, GlobalDefine.MapTag) == 0)
            {
                mapAlphaController = parentTransform.GetComponent<MapBlockAlphaController>();

               if( raycastResult == null )
                {
                    raycastResult = true;
                }
            }
            else if (string.Compare(parentTransform.tag, GlobalDefine.MovedBlockTag) == 0)
            {
                // A moved-block hit forces false whatever order the hits arrive in.
                raycastResult = false;
            }
        }

        // true only when a map cell was hit and no moved block was.
        if (raycastResult != null && raycastResult == hasMap)
        {
            result = true;
        }
        else
        {
            result = false;
        }

        Debug.DrawRay(pos, Vector3.forward, result == true ? Color.green : Color.red);

        return mapAlphaController;
    }

    public bool CheckRaycastToMovedBlock()
    {
        Vector3 pos = transform.position;

        RaycastHit[] hitList = Physics.RaycastAll(pos + Vector3.forward, Vector3.back);

        // A block that is itself a moved block passes without checking any hits.
        if (string.Compare(this.gameObject.tag, GlobalDefine.MovedBlockTag) == 0)
        {
            return true;
        }

        for (int i = 0; i < hitList.Length; ++i)
        {
            Transform parentTransform = hitList[i].collider.transform.parent;
            if (hitList[i].transform.parent == null)
            {
                continue;
            }

            if (string.Compare(parentTransform.tag, GlobalDefine.MovedBlockTag) == 0)
            {
                return true;
            }
        }

        return false;
    }

    public void MakeBlockPop()
    {
        // Colliders become triggers so the falling block passes through others.
        var rigid = this.gameObject.AddComponent<Rigidbody>();
        var Cols = GetComponentsInChildren<BoxCollider>(true);
        for (int e = 0; e < Cols.Length; ++e)
        {
            Cols[e].isTrigger = true;
        }

        float torque = Random.Range(-1000f, 1000f);

        // x is a random factor in [-1,1] times k, and y is k plus an upward boost, with k in
        // [35,70] and the boost in [80,115]. Factor -0.5, k 50 and boost 100 give (-25,150).
        Vector2 force = new Vector2(Random.Range(-1f, 1f), 1) * Random.Range(35f, 70f) + Vector2.up * Random.Range(80f, 115f);
        rigid.drag = 0.1f;
        rigid.useGravity = true;
        rigid.AddTorque(0, 0, torque);
        rigid.AddForce(force);
    }

    public void MakeBlockUnPop()
    {
        // Undoes MakeBlockPop: physics removed, colliders solid, rotation cleared. The position is
        // not restored.
        Destroy(this.gameObject.GetComponent<Rigidbody>());
        var Cols = GetComponentsInChildren<BoxCollider>(true);
        for (int e = 0; e < Cols.Length; ++e)
        {
            Cols[e].isTrigger = false;
        }

        transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    public float GetDistanceOfPoint(Vector2 point)
    {
        return Vector2.Distance(transform.position, point);
    }

    public void PlayParticle()
    {
        // The sixth child must carry a ParticleSystem.
        transform.GetChild(5).GetComponent<ParticleSystem>().Play();
    }
}
