/*
 * Forwards this object's 2D trigger and collision enter and exit callbacks to UnityEvents assigned
 * in the inspector, so other objects can respond to contacts on this body. The two empty
 * subclasses give the generic UnityEvents concrete serializable types that the inspector can show
 * and store.
 */
using UnityEngine;
using UnityEngine.Events;
using MyBox;

[System.Serializable]
public class OnTrigger2DEvent : UnityEvent<Collider2D> { }
[System.Serializable]
public class OnCollision2DEvent : UnityEvent<Collision2D> { }

public class RemoteBodyScript : MonoBehaviour
{
    [Foldout("2D TRIGGER", true)]
    [SerializeField]
    OnTrigger2DEvent _onTriggerEnter;
    [SerializeField]
    OnTrigger2DEvent _onTriggerExit;
    [Foldout("2D COLLISION", true)]
    [SerializeField]
    OnCollision2DEvent _onCollisionEnter;
    [SerializeField]
    OnCollision2DEvent _onCollisionExit;

	private void OnTriggerEnter2D(Collider2D collision)
	{
        _onTriggerEnter.Invoke(collision);
	}
	private void OnTriggerExit2D(Collider2D collision)
	{
        _onTriggerExit.Invoke(collision);
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
        _onCollisionEnter.Invoke(collision);
	}
	private void OnCollisionExit2D(Collision2D collision)
	{
        _onCollisionExit.Invoke(collision);
	}
}
