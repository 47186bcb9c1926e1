/*
 * Builds an equation round. A random sign and target are shown, and the number blocks are shuffled
 * among their starting positions. NumberSet and UnsetNumber record the value in the left slot
 * (position 0) or the right slot (any other position), with -1 meaning empty. Once both slots are
 * filled, Update applies the sign and wins or loses.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class MG_Equation : MonoBehaviour
{
    [SerializeField] private List<GameObject> _blocks = new List<GameObject>();
    [SerializeField] private TextMeshProUGUI _signText;
    [SerializeField] private TextMeshProUGUI _targetNumberText;

    private int _positionLeft = -1;
    private int _positionRight = -1;

    private int _targetNumber;
    private string _chosenSign;

    private List<Vector3> _blockPositions = new List<Vector3>();
    private List<GameObject> _blocksLocal = new List<GameObject>();

    private void Start()
    {
        _chosenSign = Random.Range(0, 2) == 0 ? "+" : "-";

        if(_chosenSign == "+")
        {
            // Random.Range with ints excludes the upper bound, so the sum target is 1 to 17.
            _targetNumber = Random.Range(1, 18);
        }
        else if(_chosenSign == "-")
        {
            var randSign = Random.Range(0, 2);
            // Difference targets are -9 to -1 or 1 to 9, never 0.
            _targetNumber = randSign == 0 ? Random.Range(-9, 0) : Random.Range(1, 10);
        }

        _signText.text = _chosenSign;
        _targetNumberText.text = _targetNumber.ToString();

        // The same list as _blocks. The removals below empty _blocks as each block is placed, and
        // Random.Range uses the shrinking count.
        _blocksLocal = _blocks;

        foreach(var block in _blocks)
        {
            _blockPositions.Add(block.transform.position);
        }

        foreach(var pos in _blockPositions)
        {
            var randIndex = Random.Range(0, _blocks.Count);
            _blocksLocal[randIndex].transform.position = pos;
            _blocksLocal.RemoveAt(randIndex);
        }
    }

    void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy()) return;

        if(_positionLeft != -1 && _positionRight != -1)
        {
            if(_chosenSign == "+")
            {
                CheckResult(_positionLeft + _positionRight);
            }

            else if(_chosenSign == "-")
            {
                // Example: 3 on the left and 7 on the right gives -4.
                CheckResult(_positionLeft - _positionRight);
            }
        }
    }

    private void CheckResult(float result)
    {
        if (result == _targetNumber)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0f, 1f);
        }
        else
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost, false, 0f, 1f);
        }
    }

    public void NumberSet(int position, int number)
    {
        if (position == 0)
        {
            _positionLeft = number;
        }
        else
        {
            _positionRight = number;
        }
    }

    public void UnsetNumber(int position)
    {
        if (position == 0)
        {
            _positionLeft = -1;
        }
        else
        {
            _positionRight = -1;
        }
    }
}
