using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Instances of one prefab under one parent, made on demand and kept in index order.
/// Index i is always the i-th object the pool made, and the pool adds nothing else under the
/// parent, so callers may rely on the parent's child order.
/// </summary>
public class GameObjectPool
{
    protected GameObject m_Prefab;
    protected Transform m_Parent;
    protected List<GameObject> m_Objects = new List<GameObject>();

    /// <summary>
    /// Sets the prefab and parent. Called again with the same prefab and parent, the pool keeps
    /// its objects; with another prefab or parent, the old objects are destroyed.
    /// </summary>
    public void Initialize(GameObject prefab, Transform parent)
    {
        if (m_Objects.Count > 0 && (m_Prefab != prefab || m_Parent != parent))
        {
            for (int i = 0; i < m_Objects.Count; i++)
            {
                if (m_Objects[i] != null)
                {
                    Object.Destroy(m_Objects[i]);
                }
            }
            m_Objects.Clear();
        }

        m_Prefab = prefab;
        m_Parent = parent;
    }

    /// <summary>
    /// Object at index, made (inactive) when the pool does not hold it yet. Indexes are made in
    /// order, so asking for Count() adds exactly one object.
    /// </summary>
    public GameObject Get(int index)
    {
        while (m_Objects.Count <= index)
        {
            GameObject go = Object.Instantiate(m_Prefab, m_Parent, false);
            // A pooled object waits inactive until its caller activates it.
            go.SetActive(false);
            m_Objects.Add(go);
        }

        return m_Objects[index];
    }

    public T GetDirectComponent<T>(int index)
    {
        return Get(index).GetComponent<T>();
    }

    /// <summary>
    /// Number of objects switched on themselves (activeSelf), whether or not their parent is
    /// active. Callers activate objects in index order, so these are the first ActiveCount ones.
    /// </summary>
    public int ActiveCount()
    {
        int count = 0;
        for (int i = 0; i < m_Objects.Count; i++)
        {
            if (m_Objects[i] != null && m_Objects[i].activeSelf)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Number of objects the pool holds, active or not.
    /// </summary>
    public int Count()
    {
        return m_Objects.Count;
    }

    public void DisableAllObjects()
    {
        for (int i = 0; i < m_Objects.Count; i++)
        {
            if (m_Objects[i] != null)
            {
                m_Objects[i].SetActive(false);
            }
        }
    }
}
