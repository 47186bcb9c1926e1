/*
 * Destroys its GameObject once the AudioSource on it stops playing, checked every frame by a
 * coroutine started in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyAfterPlay : MonoBehaviour
{
    private AudioSource _audioSource;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        StartCoroutine(DestroyAfterPlayCor());
    }

    private IEnumerator DestroyAfterPlayCor()
    {
        yield return new WaitUntil(() => !_audioSource.isPlaying);
        Destroy(gameObject);
    }
}
