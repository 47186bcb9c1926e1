/*
 * Invokes one of an inspector-set list of events, chosen by index.
 */
using UnityEngine;
using UnityEngine.Events;

public class ChildEvent : MonoBehaviour
{
	[SerializeField]
	private UnityEvent[] _events;

	public void ExecuteEvent(int index)
	{
		_events[index].Invoke();
	}
}
