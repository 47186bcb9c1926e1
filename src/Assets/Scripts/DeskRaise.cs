/*
 * Places a desk from a saved consecutive-win count, where -1 selects "posLoss" and any other value
 * selects "pos" plus the count clamped to 0.._maxWins. It also sets a SaveZone flag choosing high
 * or base desk dialogue. Start snaps to the node, and the public methods animate to it.
 */
using MyBox;
using UnityEngine;

public class DeskRaise : MonoBehaviour
{
    [SerializeField] private TransformLerper _lerper = default;
    [SerializeField] private int _maxWins = default;
    [SerializeField] private SaveZone _sz = default;

    private void Start()
    {
        int conseqWins = FileBasedPrefs.GetInt("ConsecRaiseDeskWins", 0);
        if (conseqWins == -1)
        {
            _lerper.SetToNode("posLoss");
        }
        else
        {
            // For example, with _maxWins 3 a saved 7 gives "pos3".
            conseqWins = Mathf.Clamp(conseqWins, 0, _maxWins);
            _lerper.SetToNode("pos" + conseqWins);
        }

        CheckTeacherDialogue(conseqWins);
    }

    public void UpdateDeskHeight()
    {
        int conseqWins = FileBasedPrefs.GetInt("ConsecRaiseDeskWins", 0);
        // There is no -1 check here, so a saved -1 clamps to 0 and moves to "pos0".
        conseqWins = Mathf.Clamp(conseqWins, 0, _maxWins);
        _lerper.MoveToNode("pos" + conseqWins);

        CheckTeacherDialogue(conseqWins);
    }

    public void ResetDeskHeight()
    {
        FileBasedPrefs.SetInt("ConsecRaiseDeskWins", -1);

        _lerper.MoveToNode("posLoss");

        CheckTeacherDialogue(-1);
    }

    private void CheckTeacherDialogue(int consecWins)
    {
        // The threshold uses the clamped count, so with _maxWins below 3 the flag is never "high".
        if (consecWins >= 3)
        {
            _sz.SetFlagSimpleInstantly("deskheight:high");
        }
        else
        {
            _sz.SetFlagSimpleInstantly("deskheight:base");
        }
    }

    [ButtonMethod]
    private void DebugMaxDesk()
    {
        FileBasedPrefs.SetInt("ConsecRaiseDeskWins", 5);
        UpdateDeskHeight();
    }

    [ButtonMethod]
    private void ResetDesk()
    {
        ResetDeskHeight();
    }
}
