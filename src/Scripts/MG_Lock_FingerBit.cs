/*
 * A segment that shows one of several size variants and keeps itself on the end point of the
 * segment before it in its MG_Lock array, so the segments form one chain.
 */
using UnityEngine;
using System.Linq;
using Rewired;

public class MG_Lock_FingerBit : MonoBehaviour
{
    [SerializeField] private Size _size;
    [SerializeField] private FingerBit[] _bits;
    [SerializeField] private MG_Lock _lockScript;
    [SerializeField] private Squishy3D _squishy;
    [SerializeField] private CursorObject[] _cursorObjs;

    FingerBit _currentBit;
    /// <summary>
    /// Awake runs before any Start, so for lock parts the size set by MG_Lock.Start replaces this
    /// one.
    /// </summary>
    void Awake()
    {
        SetSize(_size);
    }
    /// <summary>
    /// Hides every variant, then shows the first with a matching size; First throws if none has it.
    /// </summary>
    public void SetSize(Size size)
    {
        _bits.ForEach(x => x.gameObject.SetActive(false));
        _currentBit = _bits.First(x => x.size == size);

        _currentBit.gameObject.SetActive(true);
    }

    public Transform GetEnd()
    {
        return _currentBit.endPoint;
    }

    /// <summary>
    /// Cycles by enum value: Small (0), Medium (1), Large (2), then back to Small.
    /// </summary>
    public void ChangeSize()
    {
        int sizeIndex = (int)_currentBit.size;
        sizeIndex++;
        if (sizeIndex > (int)Size.Large)
            sizeIndex = (int)Size.Small;

        SetSize((Size)sizeIndex);
        _squishy.Squish();
    }


    /// <summary>
    /// Runs every frame, so a bit follows its predecessor's end point even after that one changes
    /// size; the first bit stays where it is.
    /// </summary>
    void Update()
    {
        MG_Lock_FingerBit previousBit = _lockScript.GetPreviousFingerBit(this);
        if (previousBit)
        transform.position = previousBit.GetEnd().position;
    }

    internal void SetClickable(bool v)
    {
        _cursorObjs.ForEach(x => x.IsClickable = v);
    }
    public Size GetSize()
    {
        return _currentBit.size;
    }

    public enum Size
    {
        Small,
        Medium,
        Large
    }

    [System.Serializable]
    class FingerBit
    {
        public Size size;
        public GameObject gameObject;
        public Transform endPoint;

    }
}
