/*
 * Invokes a serialized UnityEvent when an object carrying PlayerScript enters this trigger. With
 * _doOnce set, the object deactivates itself first, so later entries do nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerTrigger : MonoBehaviour
{
    [SerializeField]
    private UnityEvent _event;

    [SerializeField]
    private bool _doOnce;

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<PlayerScript>())
        {
            if (_doOnce)
                gameObject.SetActive(false);

            _event.Invoke();
        }
    }
}
