using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The host's part of a scene: stands for the EventTrigger a scene file puts on a clickable
/// collider, calling what the scene wired on pointer down and up.
/// </summary>
public class PointerTrigger : MonoBehaviour
{
    public UnityEvent Down = new UnityEvent();
    public UnityEvent Up = new UnityEvent();

    private void OnMouseDown() => Down.Invoke();

    private void OnMouseUp() => Up.Invoke();

    /// <summary>A clickable object: a box collider whose press calls the action.</summary>
    public static GameObject Clickable(string name, Transform parent, UnityAction onDown, Vector3 position = default)
    {
        var go = Kit.Obj(name, parent);
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider>();
        var trigger = go.AddComponent<PointerTrigger>();
        if (onDown != null) Host.Wire(trigger.Down, onDown);
        return go;
    }
}
