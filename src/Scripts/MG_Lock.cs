/*
 * Runs a lock puzzle: Start puts the three sizes on the lock parts in a random order, the player
 * changes the finger bits' sizes, and TryLock compares each finger bit with the lock part at the
 * same index. GetPreviousFingerBit lets every bit find its neighbour in its own array, so the bits
 * can chain their positions.
 */
using Rewired;
using System.Linq;
using UnityEngine;

public class MG_Lock : MonoBehaviour
{
    [SerializeField] private SoundManagerScript _snd;
    [SerializeField] private MG_Lock_FingerBit[] _fingerBits;
    [SerializeField] private MG_Lock_FingerBit[] _lockParts;
    [SerializeField] private Animation _animation;
    [SerializeField] private CursorObject _lockObj;
    [SerializeField] private ShakeScript[] _incorrectShakes;
    [SerializeField] private Squishy3D _correctSquish;

    MG_Lock_FingerBit.Size[] sizeShuffle;
    /// <summary>
    /// Rerolls until the order differs from Large, Medium, Small, so the lock never starts in that
    /// order; the loop reads one shuffled size per lock part.
    /// </summary>
    void Start()
    {
        MG_Lock_FingerBit.Size[] noShuffle = new MG_Lock_FingerBit.Size[] { MG_Lock_FingerBit.Size.Large, MG_Lock_FingerBit.Size.Medium, MG_Lock_FingerBit.Size.Small};
        do
        {
            sizeShuffle = GetShuffledSizes();

        }
        while (sizeShuffle.SequenceEqual(noShuffle));
        for (int i = 0; i < _lockParts.Length; i++)
        {
            _lockParts[i].SetSize(sizeShuffle[i]);
        }



    }

    MG_Lock_FingerBit.Size[] GetShuffledSizes()
    {
        return new MG_Lock_FingerBit.Size[] { MG_Lock_FingerBit.Size.Large, MG_Lock_FingerBit.Size.Medium, MG_Lock_FingerBit.Size.Small}.Shuffle().ToArray();
    }
    /// <summary>
    /// Looks the bit up in _fingerBits first, else in _lockParts, and returns the entry before it
    /// in that same array; the first entry, or a bit in neither array (-1 becomes -2), gives null.
    /// </summary>
    public MG_Lock_FingerBit GetPreviousFingerBit(MG_Lock_FingerBit fingerBit)
    {
        int index = _fingerBits.Contains(fingerBit) ? System.Array.IndexOf(_fingerBits, fingerBit) : System.Array.IndexOf(_lockParts, fingerBit);

        index--;
        if (index < 0)
            return null;

        return _fingerBits.Contains(fingerBit) ? _fingerBits[index] : _lockParts[index];
    }
    /// <summary>
    /// Clicking is turned off before the result plays, so sizes can't change after the check;
    /// finger bits Small, Large, Medium only match lock parts Small, Large, Medium in that order.
    /// </summary>
    public void TryLock()
    {
        _snd.PlaySound("in");
        _fingerBits.ForEach(x => x.SetClickable(false));
        _lockObj.IsClickable = false;
        if (_fingerBits.Select(x => x.GetSize()).SequenceEqual(_lockParts.Select(x => x.GetSize())))
        {
            _animation.Play("correctopenlock");
            _snd.PlaySound("success");
        }
        else
        {
            _animation.Play("incorrectopenlock");
            _snd.PlaySound("fail");
        }
    }

    public void SetGameStateLost()
    {
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
        _incorrectShakes.ForEach(x => x.Shake(-1, -1));
    }
    public void SetGameStateWon()
    {
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        _correctSquish.Squish();
    }
}
