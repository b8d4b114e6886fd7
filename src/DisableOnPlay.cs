/*
 * On Awake, sets the active state of the external object, or of this one when none is assigned, to
 * StateToSet.
 */
using UnityEngine;

public class DisableOnPlay : MonoBehaviour
{
    [SerializeField] bool StateToSet = false;
    [SerializeField] GameObject external = null;

    void Awake()
    {
        if (external == null)
            gameObject.SetActive(StateToSet);
        else
            external.SetActive(StateToSet);
    }
}
