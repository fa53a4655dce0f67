// Stand-in for NGUI (Tasharen) events: EventDelegate, UIButton, UIEventTrigger, UIInput and UICamera.
// A click is the OnClick message; UICamera turns a press, move and release at a screen point into
// OnPress / OnDrag / OnClick messages to the object under the pointer (a raycast against colliders).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

// A call to run on an event: a parameterless method named on a target, or a delegate.
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] private MonoBehaviour m_target;
    [SerializeField] private string m_methodName;
    private Callback m_callback;

    // For Instantiate's copy of a serialized list.
    private EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        m_callback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        m_target = target;
        m_methodName = methodName;
    }

    // Runs the call; false when there is nothing to run (no delegate, no target, no such method).
    public bool Execute()
    {
        if (m_callback != null)
        {
            m_callback();
            return true;
        }
        if (m_target == null || string.IsNullOrEmpty(m_methodName))
            return false;

        MethodInfo method = FindMethod(m_target.GetType(), m_methodName);
        if (method == null)
        {
            Debug.LogError("EventDelegate: " + m_target.GetType().Name + " has no method " + m_methodName + "()");
            return false;
        }
        try
        {
            method.Invoke(m_target, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
        }
        return true;
    }

    private static MethodInfo FindMethod(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null)
                return m;
        }
        return null;
    }

    private bool SameCall(EventDelegate other)
    {
        if (m_callback != null || other.m_callback != null)
            return m_callback == other.m_callback;
        return ReferenceEquals(m_target, other.m_target) && m_methodName == other.m_methodName;
    }

    // Adds del to the list unless the same call is already there.
    public static void Add(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null || del == null)
            return;
        foreach (EventDelegate d in list)
        {
            if (d != null && d.SameCall(del))
                return;
        }
        list.Add(del);
    }

    // Runs every call of the list, in order (on a copy: a call may change the list).
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (d != null)
                d.Execute();
        }
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    // The click message: runs onClick while the button is enabled.
    public void OnClick()
    {
        if (enabled)
            EventDelegate.Execute(onClick);
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public void OnPress(bool pressed)
    {
        if (enabled)
            EventDelegate.Execute(pressed ? onPress : onRelease);
    }

    public void OnClick()
    {
        if (enabled)
            EventDelegate.Execute(onClick);
    }
}

public class UIInput : MonoBehaviour
{
    [SerializeField] private string m_value = "";

    public string value
    {
        get { return m_value; }
        set { m_value = value ?? ""; }
    }
}

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        // Under the pointer at the press; what the drag goes to; what the release goes to.
        public GameObject current;
        public GameObject dragged;
        public GameObject pressed;
    }

    // The pointer (one, never null). The game may redirect current, dragged and pressed while a
    // press is handled.
    public static readonly MouseOrTouch currentTouch = new MouseOrTouch();

    // Press at a screen point: the object under it becomes current, pressed and dragged, and gets OnPress(true).
    public static void Press(Vector2 screenPos)
    {
        Input.mousePosition = new Vector3(screenPos.x, screenPos.y, 0f);
        GameObject hit = Raycast(screenPos);
        currentTouch.pos = screenPos;
        currentTouch.delta = Vector2.zero;
        currentTouch.current = hit;
        currentTouch.pressed = hit;
        currentTouch.dragged = hit;
        if (hit != null)
            hit.SendMessage("OnPress", true);
    }

    // Move the pressed pointer: OnDrag(delta) to the dragged object.
    public static void Move(Vector2 screenPos)
    {
        Input.mousePosition = new Vector3(screenPos.x, screenPos.y, 0f);
        currentTouch.delta = screenPos - currentTouch.pos;
        currentTouch.pos = screenPos;
        if (currentTouch.dragged != null)
            currentTouch.dragged.SendMessage("OnDrag", currentTouch.delta);
    }

    // Release: OnPress(false) to the pressed object (as the game may have redirected it), then OnClick
    // when that object is still the one under the pointer; then the touch is cleared.
    public static void Release()
    {
        GameObject pressed = currentTouch.pressed;
        if (pressed != null)
        {
            pressed.SendMessage("OnPress", false);
            if (pressed != null && Raycast(currentTouch.pos) == pressed)
                pressed.SendMessage("OnClick");
        }
        currentTouch.delta = Vector2.zero;
        currentTouch.current = null;
        currentTouch.dragged = null;
        currentTouch.pressed = null;
    }

    // The object of the nearest enabled collider under a screen point (cast from the front, z = -1000).
    private static GameObject Raycast(Vector2 screenPos)
    {
        Vector3 world;
        if (Camera.main != null)
            world = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
        else
            world = new Vector3(screenPos.x - Screen.width * 0.5f, screenPos.y - Screen.height * 0.5f, 0f);

        RaycastHit[] hits = Physics.RaycastAll(new Vector3(world.x, world.y, -1000f), Vector3.forward);
        GameObject nearest = null;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < hits.Length; i++)
        {
            Collider c = hits[i].collider;
            if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
                continue;
            if (hits[i].distance < nearestDistance)
            {
                nearestDistance = hits[i].distance;
                nearest = c.gameObject;
            }
        }
        return nearest;
    }
}
