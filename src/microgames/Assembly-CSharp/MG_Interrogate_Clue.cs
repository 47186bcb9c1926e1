/*
 * One clue slot in the suitcase. MG_Interrogate_Suitcase fills it with a clue or marks it empty,
 * and its cursor callbacks forward clicks and hovers to MG_Interrogate.Instance.
 */
using UnityEngine;

public class MG_Interrogate_Clue : MonoBehaviour {
    [SerializeField] private SpriteRenderer _rend;
    [SerializeField] private Sprite _emptySprite;
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private CursorObject _cursorObj;
    
    private GameInfo.Clue _currentClue;

    internal void SetClue(GameInfo.Clue clue) {
        _currentClue = clue;
        _rend.sprite = clue.sprite;
        
        _squish.Squish();
        _cursorObj.IsClickable = true;
    }

    /// <summary>
    /// An empty slot is made unclickable so it cannot be presented as a clue.
    /// </summary>
    internal void SetEmpty() {
        _rend.sprite = _emptySprite;
        _squish.Squish();
        _cursorObj.IsClickable = false;
    }

    public void OnClickClue() {
        MG_Interrogate.Instance.OnClickClue(_currentClue);
        // Lock after forwarding, so the same slot cannot be clicked twice.
        _cursorObj.IsClickable = false;
    }

    public void OnHoverEnter() {
        MG_Interrogate.Instance.SetDisplayName(_currentClue);
    }

    public void OnHoverExit() {
        MG_Interrogate.Instance.HideDisplayName();
    }
}
