/*
 * Animates a plank splitting in two. BreakPlank disables the sway and picks a random nearby
 * position and a random rotation for each half. From then on, each physics step eases both halves
 * toward those targets and fades their sprites, and after two seconds of microgame time the parent
 * WoodPlank is destroyed.
 */
using DG.Tweening;
using UnityEngine;

public class PlankBreak : MonoBehaviour
{
    [SerializeField]
    private Transform _topHalf, _bottomHalf;

    [SerializeField]
    private float _breakSpeed, _randomScale;

    [Space]
    [SerializeField]
    private SpriteRenderer _topsr;

    [Space]
    [SerializeField]
    private SpriteRenderer _botsr;

    [Space]
    [SerializeField]
    private SwayScript _sway;

    private bool _break;
    private Vector3 _randomTopPositon, _randomBotPosition;
    private Quaternion _randomTopRot, _randomBotRot;

    private float _destroyTime = 2, _destroyTimer;

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        if (!_break)
            return;

        MoveHalf(_topHalf, _randomTopPositon, _randomTopRot, _topsr);
        MoveHalf(_bottomHalf, _randomBotPosition, _randomBotRot, _botsr);

        _destroyTimer += MicrogameController.deltaTime;
        if (_destroyTimer > _destroyTime)
        {
            Destroy(GetComponentInParent<WoodPlank>().gameObject);
        }
    }

    private void MoveHalf(Transform half, Vector3 randomPos, Quaternion randomRot, SpriteRenderer sr)
    {
        // The blend factor is speed times the microgame delta, so each step covers a fixed share
        // of the remaining gap and the halves slow as they arrive.
        half.position = Vector3.Lerp(half.position, randomPos, _breakSpeed * MicrogameController.deltaTime);
        half.rotation = Quaternion.Lerp(half.rotation, randomRot, _breakSpeed * MicrogameController.deltaTime);
        // Fades toward transparent white at rate 5, so the tint also drifts to white whatever its
        // starting colour.
        sr.color = Color.Lerp(sr.color, new Color(1, 1, 1, 0), MicrogameController.deltaTime * 5);
    }

    public void BreakPlank()
    {
        _break = true;

        _sway.enabled = false;

        // The Vector2 cast drops Z, so the target lies in the Z = 0 plane within _randomScale of
        // the half's XY position.
        _randomTopPositon = (Vector2)_topHalf.position + Random.insideUnitCircle * _randomScale;
        _randomBotPosition = (Vector2)_bottomHalf.position + Random.insideUnitCircle * _randomScale;

        _randomBotRot = Random.rotation;
        _randomTopRot = Random.rotation;
    }
}
