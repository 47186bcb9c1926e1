/*
 * Moves a chalk marker between letter options with horizontal input. Update steps the selected
 * index once per fresh press and clamps it to the array. FixedUpdate eases the chalk toward the
 * selected letter.
 */
using UnityEngine;
using Rewired;

public class MG_Hangman : MonoBehaviour
{
    [SerializeField] private Squishy3D[] _letterOptions;
    [SerializeField] private Transform _chalk;
    [SerializeField] private Squishy3D _chalkSquish;

    Player _player;
    int _index;

    void Start()
    {
        _chalk.transform.position = _letterOptions[_index].transform.position;
        _player = ReInput.players.GetPlayer(0);
    }

    void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy())
        {
            return;
        }

        float horizontal = _player.GetAxisRaw("Move Horizontal");
        // A step is taken only on the frame the axis leaves zero, so holding the stick moves one
        // letter rather than repeating.
        if (horizontal != 0 && _player.GetAxisRawPrev("Move Horizontal") == 0)
        {
            int lastIndex = _index;
            _index += (int)horizontal;
            _index = Mathf.Clamp(_index, 0, _letterOptions.Length - 1);
            // At either end the clamp leaves the index unchanged, so no squish plays.
            if (lastIndex != _index)
            {
                _letterOptions[_index].Squish();
                _chalkSquish.Squish();
            }
        }
    }

    void FixedUpdate()
    {
        _chalk.transform.position = Vector3.Lerp(_chalk.transform.position, _letterOptions[_index].transform.position, 10 * MicrogameController.deltaTime);
    }
}
