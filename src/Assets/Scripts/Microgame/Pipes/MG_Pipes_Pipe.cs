/*
 * A rotatable pipe tile for the pipe-connecting microgames. TurnPipe subtracts 90 from the target
 * angle and asks each manager that is present to run its check coroutine; MG_Pipes only does this
 * while it is not LinkedUp. FixedUpdate then eases the visible rotation toward that target.
 * CheckNeighbouringRecursiveUntil does a depth-first search over pipes that link both ways, and it
 * reads the pipe list from MG_SewerPipes when that singleton exists, else from MG_Pipes. While
 * blood is on, the squish components pulse every _beatStep physics ticks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_Pipes_Pipe : MonoBehaviour
{
    /// <summary>
    /// Markers at the pipe's open ends. Another pipe whose centre lies within 0.5 units of any
    /// marker counts as a neighbour.
    /// </summary>
    [SerializeField]
    private Transform[] _directions;

    [SerializeField]
    private float _turnSpeed;

    [SerializeField]
    private SpriteRenderer[] _bloods;

    [SerializeField]
    private Squishy3D[] _squish;

    /// <summary>
    /// Number of FixedUpdate ticks between squish pulses while blood is on. It is used as a
    /// modulus, so it must not be zero.
    /// </summary>
    [SerializeField]
    private int _beatStep;
    /// <summary>
    /// Offsets in degrees that are added on top of _startRot's z. _angle is the shown offset and
    /// _targetAngle is the goal.
    /// </summary>
    private float _angle;
    private float _targetAngle;
    private Color _bloodCol;
    private Vector3 _startRot;
    private int _timer;
    private bool _doBlood;

    private void Start()
    {
        // Reads the first blood renderer, so _bloods needs at least one entry.
        _bloodCol = _bloods[0].color;
        _startRot = transform.localEulerAngles;
    }

    /// <summary>
    /// A neighbour counts only if this pipe also appears in that neighbour's unfiltered neighbour
    /// list, so both open ends must meet. pipesChecked is shared by the whole search and filters
    /// out pipes that are already visited. The search returns true as soon as endPipe is found
    /// among the mutual neighbours of any pipe it reaches.
    /// </summary>
    public bool CheckNeighbouringRecursiveUntil(MG_Pipes_Pipe endPipe, ref HashSet<MG_Pipes_Pipe> pipesChecked)
    {
        var pipes = GetNeighbours(pipesChecked)
            .Where(x => x.GetNeighbours(null).Contains(this))
            .ToArray();

        // Added before recursing, so the neighbours' own lookups skip this pipe and the search
        // cannot bounce straight back.
        pipesChecked.Add(this);

        if (pipes.Any(x => x == endPipe))
        {
            return true;
        }

        foreach (var p in pipes)
        {
            if (p.CheckNeighbouringRecursiveUntil(endPipe, ref pipesChecked))
            {
                return true;
            }
        }

        return false;
    }

    private MG_Pipes_Pipe[] GetNeighbours(HashSet<MG_Pipes_Pipe> excludePipes)
    {
        // The sewer variant takes priority whenever its singleton exists.
        if (MG_SewerPipes.Instance)
        {
            return MG_SewerPipes.Instance.CurrentPipes.Where(x =>
                (excludePipes == null || !excludePipes.Contains(x)) &&
                _directions.Any(dir => Vector2.Distance(x.transform.position, dir.position) < 0.5f)
                )
                .ToArray();
        }

        return MG_Pipes.Instance.CurrentPipes.Where(x =>
            (excludePipes == null || !excludePipes.Contains(x)) &&
                    _directions.Any(dir => Vector2.Distance(x.transform.position, dir.position) < 0.5f)
            )
            .ToArray();
    }

    internal void SetAngle(float v)
    {
        // Sets a new base rotation. The offsets are left alone, so a pending turn is still applied
        // on top of the new base.
        transform.localEulerAngles = Vector3.forward * v;
        _startRot = transform.localEulerAngles;
    }

    internal float GetAngle()
    {
        // For example, a base of 90 with two turns (target -180) returns -90.
        return _startRot.z + _targetAngle;
    }

    private void FixedUpdate()
    {
        // Turns at double speed while more than 90 degrees remain. For example, two quick clicks
        // from 0 (target -180) run fast until the angle passes -90.
        _angle = Mathf.MoveTowards(_angle, _targetAngle, (Mathf.Abs(_angle - _targetAngle) > 90 ? _turnSpeed * 2 : _turnSpeed) * Time.deltaTime);
        transform.localRotation = Quaternion.Euler(_startRot + Vector3.forward * _angle);

        if (_doBlood)
        {
            _timer++;
            // With _beatStep 25, the squish fires on ticks 25, 50, 75 and so on.
            if (_timer % _beatStep == 0)
            {
                _squish.ForEach(x => x.Squish());
            }
        }
    }

    internal void SetBlood(bool on = true)
    {
        _doBlood = on;
        if (on)
        {
            // Gives one immediate squish when blood is switched on, before the first beat pulse.
            _squish.ForEach(x => x.Squish(0.3f, -99, -99));
        }
    }

    internal bool FullyTurned()
    {
        // An exact float compare works here because MoveTowards lands exactly on the target.
        return _angle == _targetAngle;
    }

    public void TurnPipe()
    {
        if (MG_Pipes.Instance && !MG_Pipes.Instance.LinkedUp)
        {
            _targetAngle -= 90;
            MG_Pipes.Instance.DoCheckCor(this);
        }

        if (MG_SewerPipes.Instance)
        {
            _targetAngle -= 90;
            MG_SewerPipes.Instance.DoCheckCor(this);
        }
    }
}
