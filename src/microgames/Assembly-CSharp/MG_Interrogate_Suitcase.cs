/*
 * Shows the player's collected clues in pages of _clueSlots.Length slots, with left and right
 * buttons for paging. MG_Interrogate calls Open, which waits half a second, shows the first page
 * and starts the no-clues dialogue if nothing has been collected. MakeCluesUnclickable freezes the
 * slots and paging once a clue is picked. FixedUpdate eases the lid sprite's position and size
 * toward _topTarget.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class MG_Interrogate_Suitcase : MonoBehaviour {
    [SerializeField] private SpriteRenderer _top;
    [SerializeField] private SpriteRenderer _topTarget;
    [SerializeField] private MG_Interrogate_Clue[] _clueSlots;
    [SerializeField] private GameObject _clueParent;
    [SerializeField] private GameObject _buttonRight;
    [SerializeField] private GameObject _buttonLeft;

    private int _pageIndex;

    public void Open(DialogueChunkCollection dialogueNoClues) {
        StartCoroutine(OpenSuitcaseCor(dialogueNoClues));
    }

    private IEnumerator OpenSuitcaseCor(DialogueChunkCollection dialogueNoClues) {
        yield return new WaitForSeconds(0.5f);
        
        _clueParent.SetActive(true);
        
        _pageIndex = 0;
        DisplayClues();

        if (MainCameraScript.Instance.GameInfo.GetAllCollectedClues(false).Length == 0) {
            DialogueScript.MicroGameInstance.DoDialogueCollection(dialogueNoClues);
        }
    }

    private void DisplayClues() {
        GameInfo.Clue[] clues = MainCameraScript.Instance.GameInfo.GetAllCollectedClues(false);

        // Example: with 5 slots and 12 clues, page index 2 skips 10 clues and takes the last 2, so
        // the other 3 slots are set empty.
        GameInfo.Clue[] displayingClues = clues.Skip(_pageIndex * _clueSlots.Length).Take(_clueSlots.Length).ToArray();

        for (var i = 0; i < _clueSlots.Length; i++) {
            MG_Interrogate_Clue slot = _clueSlots[i];
            if (i < displayingClues.Length) slot.SetClue(displayingClues[i]);
            else slot.SetEmpty();
        }

        // The right arrow shows only if clues remain beyond this page. With 5 slots and 12 clues,
        // index 1 leaves 7 after skipping 5, so the arrow shows; index 2 leaves 2, so it hides.
        _buttonRight.SetActive(clues.Skip(_pageIndex * _clueSlots.Length).ToArray().Length > _clueSlots.Length);
        _buttonLeft.SetActive(_pageIndex > 0);
    }

    private void FixedUpdate() {
        _top.transform.localPosition = Vector3.Lerp(_top.transform.localPosition, _topTarget.transform.localPosition, 8 * Time.deltaTime);
        _top.size = Vector2.Lerp(_top.size, _topTarget.size, 8 * Time.deltaTime);
    }
    
    /// <summary>
    /// The index is not clamped here. It stays in range because DisplayClues hides the left arrow
    /// at index 0 and the right arrow on the last page.
    /// </summary>
    public void ChangePage(int dir) {
        if (!_allowPageChange) return;
        
        _pageIndex += dir;
        DisplayClues();
        SoundManagerScript.Instance.PlaySound("page turn");
    }

    /// <summary>
    /// Cleared by MakeCluesUnclickable and never set back in this class, so paging stays locked for
    /// the rest of the game.
    /// </summary>
    private bool _allowPageChange = true;
    public void MakeCluesUnclickable() {
        _allowPageChange = false;
        foreach (MG_Interrogate_Clue clue in _clueSlots) {
            clue.GetComponent<CursorObject>().IsClickable = false;
        }
    }
}
