/*
 * On Start, sends the player toward _playerTarget's position after a zero-second wait. OnWarp can
 * replace that target, and the change counts only if it happens before the coroutine resumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EntranceHallScript : MonoBehaviour
{
    [SerializeField] Transform _playerTarget;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(IntroCor());
    }

    IEnumerator IntroCor()
    {
        // WaitForSeconds(0) still suspends until a later frame, so other Start calls and OnWarp
        // can run first.
        yield return new WaitForSeconds(0f);
        PlayerScript.Instance.MoveToPosition(_playerTarget.position);
    }

    public void OnWarp(Transform targetPos)
    {
        _playerTarget = targetPos;
    }
}
