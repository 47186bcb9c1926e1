/*
 * Represents one microgame as a tape in the library. Init locks the tape unless the game has at
 * least one win, and shows the name only when it is unlocked. Scale is 1 while the tape's z
 * position relative to the tape collection lies within _xRange, and 0 otherwise. Init sets that
 * scale at once and FixedUpdate eases toward it afterwards. Hovering highlights the tape and
 * reports it to the collection. Remix changes update the check mark, the model and the name
 * colour, but locked tapes stay out of the remix.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LibraryTape : MonoBehaviour
{
    [SerializeField]private TextMeshProUGUI _nameField;
    [SerializeField] private GameObject _locked;
    [SerializeField] private GameObject _unlocked;
    [SerializeField] private GameObject _selectedHighlight;
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private Transform _pivot;
    /// <summary>
    /// x is the lower bound and y the upper bound, both compared with the relative z coordinate.
    /// </summary>
    [SerializeField] private Vector2 _xRange;
    [SerializeField] private GameObject _checkMark;
    [SerializeField] private GameObject _modelTape;
    public MicroGame Microgame { get; set; }
    public bool IsLocked { get; private set; }

    public bool InRemix { get; private set; }

    private Color _startColor;
    private void Awake()
    {
        // Stored so that UpdateInRemix can restore the name colour when the tape leaves the remix.
        _startColor = _nameField.color;
    }

    public void Init(MicroGame game)
    {
        Microgame = game;

        // Example: 0 wins gives a locked tape; 1 or more gives an unlocked one.
        IsLocked = Microgame.GetStateCount(MicrogameController.GameState.Won)<=0;
        if (!IsLocked)
        {
            _unlocked.SetActive(true);
            _locked.SetActive(false);
            _nameField.text = game.name;
        }
        else
        {
            _unlocked.SetActive(false);
            _locked.SetActive(true);
        }

        // Sets the scale at once so that a newly initialised tape does not animate from its prefab
        // scale.
        transform.localScale = Vector3.one * (OutOfRange() ? 0 : 1);
    }

    private bool OutOfRange()
    {
        return TapeCollectionScript.Instance.GetRelativePos(transform.position).z < _xRange.x || TapeCollectionScript.Instance.GetRelativePos(transform.position).z > _xRange.y;
    }

    private bool _hover = false;
    
   

    public void OnHover(bool enter)
    {
        _selectedHighlight.SetActive(enter);

        if (enter)
        {
            _squish.Squish();
        }
        _hover = enter;

        if (enter)
        {
            // Only entering a tape notifies the collection; leaving it just clears the highlight.
            TapeCollectionScript.Instance.OnHoverOnTape(this);

    }
    }

    void FixedUpdate()
    {

        // Eases toward the in-range scale at 10 times the delta per step, so tapes shrink away as
        // they scroll out of range.
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * (OutOfRange() ? 0:1),10*Time.deltaTime);

    }

    public void SetAddedInRemix(bool inRemix)
    {
        // A locked tape is forced out of the remix and its visuals are left unchanged.
        if (IsLocked)
        {
            InRemix = false;
            return;
        }
        
        InRemix = inRemix;
        UpdateInRemix();
    }
    public void ToggleRemix()
    {
        if (IsLocked)
        {
            InRemix = false;
            return;
        }

        InRemix = !InRemix;
        UpdateInRemix();
    }

    private void UpdateInRemix()
    {
        _checkMark.SetActive(InRemix);
        _squish.Squish();
        _modelTape.SetActive(!InRemix);

        // White marks a tape in the remix; otherwise the colour captured in Awake is used.
        _nameField.color = InRemix ? Color.white : _startColor;
    }
}
