/*
 * Abstract popup base: subclasses initialize from an untyped object and expose a close callback.
 */
using UnityEngine;

public abstract class PopupBase : MonoBehaviour
{
    public delegate void Callback_NoParam();

    private static Callback_NoParam pc;
    public Callback_NoParam Callback_OnClose = () => { };



    public abstract bool PopupInitialize(object data);
}
