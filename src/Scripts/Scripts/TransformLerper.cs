/*
 * Moves its object toward named target transforms, called nodes. MoveToNode and SetToNode choose
 * the node, and FixedUpdate eases position and rotation toward it each step, either proportionally
 * or at a constant rate depending on _moveTowards. Awake adds a "default" node at the starting
 * pose, snaps to _defaultSetTo and starts moving to _defaultMoveTo, so a target exists before the
 * first FixedUpdate. The coroutine returned by MoveToNode ends once the object is within the given
 * distance, so callers can yield on arrival.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TransformLerper : MonoBehaviour
{
    [System.Serializable]
    private class TransformLerpNode
    {
        public string nodeName;
        public Transform target;
        public float lerpSpeed;

        public TransformLerpNode(string nodeName, Transform target, float lerpSpeed)
        {
            this.nodeName = nodeName;
            this.target = target;
            this.lerpSpeed = lerpSpeed;
        }
    }

    [SerializeField] string _defaultSetTo = "default";
    [SerializeField] string _defaultMoveTo = "default";
    [SerializeField] List<TransformLerpNode> _nodes = new List<TransformLerpNode>();

    [SerializeField] bool _moveTowards;
    [SerializeField] float _defaultLerpSpeed;

    private TransformLerpNode _targetNode;

    [ButtonMethod()]
    public void CreateTargetSimple()
    {
        CreateTarget("pos");
    }
    /// <summary>
    /// Creates an empty transform at the current world pose, as a sibling under the same parent,
    /// using _defaultLerpSpeed. Duplicate names are allowed, but lookups take the first match.
    /// </summary>
    public void CreateTarget(string nodeName = "pos")
    {
        Transform t = new GameObject().transform;
        t.position = transform.position;
        t.rotation = transform.rotation;
        t.parent = transform.parent;
        t.name = name + "_" + nodeName;
        _nodes.Add(new TransformLerpNode(nodeName, t, _defaultLerpSpeed));
    }

    internal float GetDistanceToTargetNode()
    {
        return Vector3.Distance(transform.position, _targetNode.target.position);
    }

    private void Awake()
    {
        // A serialized node already named "default" would win over this one, because lookups take
        // the first match.
        CreateTarget("default");
        SetToNode(_defaultSetTo);
        MoveToNode(_defaultMoveTo, 0.01f);
    }

    public void StartMoveToNodeCor(string nodename)
    {
        MoveToNode(nodename, 0.01f);
    }

    public void MoveToNodeSimple(string nodeName)
    {
        MoveToNode(nodeName, 0.01f);
    }

    Coroutine _moveCor;

    /// <summary>
    /// Replaces any running wait; the new target takes effect immediately.
    /// </summary>
    public Coroutine MoveToNode(string nodeName, float corDistance = 0.01f)
    {
        if (_moveCor != null) StopCoroutine(_moveCor);
        _moveCor = StartCoroutine(MoveToNodeCor(nodeName, corDistance));
        return _moveCor;
    }

    private IEnumerator MoveToNodeCor(string nodeName, float corDistance)
    {
        // If no node matches, _targetNode becomes null.
        _targetNode = _nodes.FirstOrDefault((x) => x.nodeName == nodeName);
        yield return new WaitUntil(() => Vector3.Distance(transform.position, _targetNode.target.position) < corDistance);
        _moveCor = null;
    }
    public void SetToNode(string nodeName)
    {
        _targetNode = _nodes.FirstOrDefault((x) => x.nodeName == nodeName);
        transform.position = _targetNode.target.position;
        transform.rotation = _targetNode.target.rotation;
    }
    private void FixedUpdate()
    {
        if (_moveTowards)
        {
            transform.position = Vector3.MoveTowards(transform.position, _targetNode.target.position, _targetNode.lerpSpeed * Time.deltaTime);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, _targetNode.target.rotation, _targetNode.lerpSpeed * Time.deltaTime);
        }
        else
        {
            // Example: with speed 5 and dt 0.02, each step closes 10% of the gap, so arrival is
            // only approached; the distance threshold in MoveToNodeCor handles this.
            transform.position = Vector3.Lerp(transform.position, _targetNode.target.position, _targetNode.lerpSpeed * Time.deltaTime);
            transform.rotation = Quaternion.Lerp(transform.rotation, _targetNode.target.rotation, _targetNode.lerpSpeed * Time.deltaTime);
        }
    }

}
