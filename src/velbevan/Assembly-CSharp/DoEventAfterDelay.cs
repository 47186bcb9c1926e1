/*
 * Invokes a serialized UnityEvent after _delay seconds of scaled time. It runs either when Execute
 * is called or, if _executeOnEnable is set, on every enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DoEventAfterDelay : MonoBehaviour
{
    [SerializeField] bool _executeOnEnable = false;
    [SerializeField] float _delay;
    [SerializeField] UnityEvent _event;

    private void OnEnable()
    {
        if (_executeOnEnable)
        {
            Execute();
        }
    }

    public void Execute()
    {
        // Each call starts its own coroutine, so repeated calls queue independent invocations;
        // deactivating the GameObject drops the pending ones.
        StartCoroutine(ExecuteCor());
    }

    IEnumerator ExecuteCor()
    {
        yield return new WaitForSeconds(_delay);
        _event.Invoke();
    }
}
