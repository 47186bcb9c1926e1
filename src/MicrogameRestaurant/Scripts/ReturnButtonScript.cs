/*
 * Return button that raises its pivot while hovered and exits the microgame on click release. It
 * is clickable only when IsClickable is true and no microgame dialogue is showing.
 */
using MyBox;
using UnityEngine;

public class ReturnButtonScript : MonoBehaviour
{
    [SerializeField] private Transform _pivot;
    [SerializeField] private float _distance;
    [SerializeField] private Squishy3D _squish;
    bool _hover;
    CursorObject _cursorObject;
    public bool IsClickable { get; set; }
    void Awake()
    {
        // Set in Awake so another script's Start can override it.
        IsClickable = true;
    }
    void Start()
    {
        _cursorObject = GetComponent<CursorObject>();
    }

    void FixedUpdate()
    {
        // Eases toward the raised or resting height at a rate of 10 per second, where the raised
        // height is _distance.
        _pivot.localPosition = Vector3.Lerp(_pivot.localPosition, Vector3.up * (_hover ? _distance : 0), 10 * Time.deltaTime);
    }
    private void Update()
    {
        // Recomputed every frame, so the button re-enables itself as soon as the dialogue ends.
        _cursorObject.IsClickable = IsClickable && !DialogueScript.MicroGameInstance.IsDisplayingDialogue();
    }
    public void OnHover(bool enter)
    {
        _hover = enter;
    }
    public void OnClickUp()
    {
        _squish.Squish();
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Exited);
    }
}
