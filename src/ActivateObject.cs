/*
 * Turns on an Inspector-assigned GameObject once, when this component starts.
 */
using UnityEngine;

public class ActivateObject : MonoBehaviour
{
    [SerializeField] private GameObject _targetObject;
    
    void Start()
    {
        _targetObject.SetActive(true);
    }
}
