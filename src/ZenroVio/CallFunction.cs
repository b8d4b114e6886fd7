using UnityEngine;
using UnityEngine.Events;

namespace ZenroVio
{
    /// <summary>
    /// Exposes three parameterless methods, each invoking its own inspector-assigned event, so UI
    /// or animation callbacks can trigger any of those events.
    /// </summary>
    public class CallFunction : MonoBehaviour
    {
        #region Properties

        [SerializeField] private UnityEvent CallEvent;

        [SerializeField] private UnityEvent Call2Event;
        [SerializeField] private UnityEvent Call3Event;

        #endregion

        #region Call

        public void Call()
        {
            CallEvent.Invoke();
        }

        public void Call2()
        {
            Call2Event.Invoke();
        }

        public void Call3()
        {
            Call3Event.Invoke();
        }

        #endregion
    }
}
