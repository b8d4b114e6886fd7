using UnityEngine;

using DG.Tweening;

/// <summary>
/// Move to a specified position on Start()
/// </summary>
public class MoveOnActivate : MonoBehaviour {
    [SerializeField]
    private Ease _easeType;

    [SerializeField]
    private Vector3 _targetPosition = Vector3.zero;

    [SerializeField]
    private float _duration = 1.0f;

    [SerializeField]
    private float _delay = 1.0f;

    void Start() {
        // The 0.2 overshoot shapes only eases that use it, such as Back and Elastic.
        transform.DOMove(_targetPosition, _duration)
            .SetEase(_easeType, 0.2f, 0)
            .SetDelay(_delay);
    }

    /// <summary>
    /// Context menu function called to set the end position to the current position
    /// </summary>
    [ContextMenu("SetEndPosition")]
    private void SetEndPosition() {
        // Stores the world position, which is what DOMove targets.
        _targetPosition = transform.position;
    }
}
