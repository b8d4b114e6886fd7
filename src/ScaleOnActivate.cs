using UnityEngine;

using DG.Tweening;

/// <summary>
/// Scale to a specified scale on Start()
/// </summary>
public class ScaleOnActivate : MonoBehaviour {
    [SerializeField]
    private Ease _easeType;

    [SerializeField]
    private Vector3 _targetScale = Vector3.zero;

    [SerializeField]
    private float _duration = 1.0f;

    [SerializeField]
    private float _delay = 1.0f;

    void Start() {
        // The 0.2 overshoot shapes only eases that use it, such as Back and Elastic.
        transform.DOScale(_targetScale, _duration)
            .SetEase(_easeType, 0.2f, 0)
            .SetDelay(_delay);
    }

    /// <summary>
    /// Context menu function called to set the end scale to the current scale
    /// </summary>
    [ContextMenu("SetEndScale")]
    private void SetEndScale() {
        // Stores the local scale, which is what DOScale tweens.
        _targetScale = transform.localScale;
    }
}
