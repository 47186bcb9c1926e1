/*
 * Scrolls the texture offset at a constant speed each physics step. It works on a material copy
 * made in Start and reassigns that copy to the renderer every step.
 */
using UnityEngine;

public class ParallaxMesh : MonoBehaviour
{
    [SerializeField]
    private Vector2 _speed;

    private MeshRenderer _rend;
    private Material _mat;

    private void Start()
    {
        _rend = GetComponent<MeshRenderer>();
        _mat = new Material(_rend.material);
    }

    private void FixedUpdate()
    {
        _mat.mainTextureOffset += _speed * Time.deltaTime;
        _rend.material = _mat;
    }
}
