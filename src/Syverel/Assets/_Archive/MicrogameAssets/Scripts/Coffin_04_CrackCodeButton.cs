/*
 * Holds an MG_CrackCode reference, assignable in the inspector or through Init, plus a serialized
 * position number.
 */
using UnityEngine;

public class MG_CrackCode_Button : MonoBehaviour
{
    [SerializeField] private MG_CrackCode _mg;
    [SerializeField] private int _position;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void HitKey()
    {
    }

    public void Init(MG_CrackCode mg)
    {
        _mg = mg;
    }
}
