using System.Collections;
using UnityEngine;

// A photo of the memory game, face down: clicked, it turns its picture up and is checked against the other one turned.
public class Polaroid : MonoBehaviour
{
    public int Type;

    [SerializeField] private GameObject _picture;
    [SerializeField] private CursorObject _cursorObject;
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private float _turnBackDelay = 0.5f;

    public void TurnUp()
    {
        _picture.SetActive(true);
        _cursorObject.IsClickable = false;
        _squish.Squish();
        MG_Memory.Instance.CheckMatch(this);
    }

    public void CorrectMatch()
    {
        _squish.Squish();
    }

    public void FalseMatch()
    {
        StartCoroutine(TurnBackCor());
    }

    private IEnumerator TurnBackCor()
    {
        yield return new WaitForSeconds(_turnBackDelay);
        _picture.SetActive(false);
        _cursorObject.IsClickable = true;
    }
}
