/*
 * Relays this GameObject's Unity lifecycle messages to events assigned in the inspector, so scene
 * objects can react to Awake, Start, enable, disable and destroy without a script of their own.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActionOnEvent : MonoBehaviour
{
    #region Properties
    [SerializeField] public ActionEvent OnEnableEvent = new ActionEvent();

    [SerializeField] public ActionEvent OnDisableEvent = new ActionEvent();

    [SerializeField] public ActionEvent OnAwakeEvent = new ActionEvent();

    [SerializeField] public ActionEvent OnStartEvent = new ActionEvent();

    [SerializeField] public ActionEvent OnDestroyEvent = new ActionEvent();

    /// <summary>
    /// Serializable subclass of the parameterless UnityEvent so fields of this type appear in the
    /// inspector; GameMaster reuses it for its scene-change event.
    /// </summary>
    [System.Serializable]
    public class ActionEvent : UnityEvent { }
    #endregion

    #region Unity calls

    private void OnEnable()
    {
        OnEnableEvent.Invoke();
    }

    private void OnDisable()
    {
        OnDisableEvent.Invoke();
    }

    private void Awake()
    {
        OnAwakeEvent.Invoke();
    }

    private void Start()
    {
        OnStartEvent.Invoke();
    }

    private void OnDestroy()
    {
        OnDestroyEvent.Invoke();
    }

    #endregion
}
