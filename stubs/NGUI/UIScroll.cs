// Stand-in for NGUI (Tasharen) scrolling: UIScrollView, UIDragScrollView and UICenterOnChild, with the
// project's own additions (UIDragScrollView.subScrollView and scrollBoth, UICenterOnChild.HasScrollView
// and BlockStartReposition). Nothing scrolls by dragging; pages change through CenterOn.
using UnityEngine;

// The scroll view the pages sit in. CenterOn moves its transform.
public class UIScrollView : MonoBehaviour
{
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
    // The game's own: a second (outer) scroll view that the drag is meant to reach too.
    public UIScrollView subScrollView;
    public bool scrollBoth;
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public OnCenterCallback onCenter;

    private UIScrollView m_scrollView;
    private bool m_hasScrollOrigin;
    private Vector3 m_scrollOrigin;
    private GameObject m_centeredObject;
    // The stand-in has no start-up recentering, so nothing needs blocking; the call is only remembered.
    private bool m_startRepositionBlocked;

    public GameObject centeredObject
    {
        get { return m_centeredObject; }
    }

    // The game's own: true once the UIScrollView above this object (or on it) has been found.
    public bool HasScrollView
    {
        get { return FindScrollView() != null; }
    }

    private void Start()
    {
        FindScrollView();
    }

    // The game's own: no start-up recentering, so an explicit CenterOn decides the page.
    public void BlockStartReposition()
    {
        m_startRepositionBlocked = true;
    }

    // Centres the target: the scroll view moves sideways so the target sits where the scroll view
    // first stood, and onCenter gets the target's object.
    public void CenterOn(Transform target)
    {
        if (target == null)
            return;

        UIScrollView scrollView = FindScrollView();
        if (scrollView != null)
        {
            Transform panel = scrollView.transform;
            if (!m_hasScrollOrigin)
            {
                m_scrollOrigin = panel.localPosition;
                m_hasScrollOrigin = true;
            }
            panel.localPosition = m_scrollOrigin;
            Vector3 offset = Vector3.Scale(panel.InverseTransformPoint(target.position), panel.localScale);
            panel.localPosition = new Vector3(m_scrollOrigin.x - offset.x, m_scrollOrigin.y, m_scrollOrigin.z);
        }

        m_centeredObject = target.gameObject;
        if (onCenter != null)
            onCenter(m_centeredObject);
    }

    private UIScrollView FindScrollView()
    {
        if (m_scrollView == null)
        {
            for (Transform t = transform; t != null && m_scrollView == null; t = t.parent)
                m_scrollView = t.GetComponent<UIScrollView>();
        }
        return m_scrollView;
    }
}
