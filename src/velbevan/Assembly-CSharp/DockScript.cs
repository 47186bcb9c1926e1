/*
 * Activates _secretMan once, in the first Update where accumulated scaled time reaches _waitTime;
 * after that the timer stops advancing.
 */
using UnityEngine;

public class DockScript : MonoBehaviour
{
    [SerializeField] float _waitTime;
    [SerializeField] GameObject _secretMan;

    float _timer = 0;

    // Update is called once per frame
    void Update()
    {
        if(_timer < _waitTime)
        {
            _timer += Time.deltaTime;

            if(_timer >= _waitTime)
                _secretMan.gameObject.SetActive(true);
        }
    }
}
