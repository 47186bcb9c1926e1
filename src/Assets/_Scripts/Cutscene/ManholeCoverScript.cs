/*
 * Once OpenCover shakes the cover and sets a flag, each physics step eases the cover a fraction of
 * the remaining gap toward the target's position.
 */
using UnityEngine;

public class ManholeCoverScript : MonoBehaviour
{
    [SerializeField] private Transform _cover;
    [SerializeField] private Transform _coverTarget;
    [SerializeField] private ShakeScript _shake;
    private bool _open;

    public void OpenCover()
    {
        _shake.Shake();
        _open = true;
    }

    void FixedUpdate()
    {
        if(_open)
        {
            _cover.transform.position = Vector3.Lerp(_cover.transform.position, _coverTarget.transform.position, 5 * Time.deltaTime);
        }
    }
}
