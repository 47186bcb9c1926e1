/*
 * Stands for one difference spot. ShowDifference toggles the sprite's visibility and shows a
 * cursor. DifferenceFound reports the piece to _mg, toggles the sprite back, hides the cursor and
 * starts a shrink-and-fade pulse that FixedUpdate eases each physics step.
 */
using UnityEngine;

public class DifferencePiece : MonoBehaviour
{
    [SerializeField] MG_Differences _mg;
    [SerializeField] SpriteRenderer _sprite;
    [SerializeField] Squishy3D _squish;
    [SerializeField] GameObject _cursorObject;

    [Space]
    [SerializeField] float _scaleSpeed;
    bool _scalingDown = false;

    Material _spriteMaterial;

    void Awake()
    {
        _cursorObject.SetActive(false);
        // Reading .material gives this renderer its own material instance, so the _Max and _Min
        // edits below change only this piece.
        _spriteMaterial = _sprite.material;
    }

    void FixedUpdate()
    {
        if (_scalingDown)
        {
            // Scale eases from the 1.5 set in DifferenceFound back toward 1 using
            // MicrogameController.deltaTime. The shader floats below ease toward 0 at a tenth of
            // that rate using Time.deltaTime.
            _sprite.transform.localScale = Vector3.Lerp(_sprite.transform.localScale, Vector3.one, _scaleSpeed * MicrogameController.deltaTime);
            _spriteMaterial.SetFloat("_Max", Mathf.Lerp(_spriteMaterial.GetFloat("_Max"), 0f, _scaleSpeed / 10f * Time.deltaTime));
            _spriteMaterial.SetFloat("_Min", Mathf.Lerp(_spriteMaterial.GetFloat("_Min"), 0f, _scaleSpeed / 10f * Time.deltaTime));
        }
    }

    public void ShowDifference()
    {
        // Toggles rather than sets, so ShowDifference followed by DifferenceFound returns the
        // sprite to its starting visibility.
        _sprite.enabled = !_sprite.enabled;
        _cursorObject.SetActive(true);
    }

    public void IgnoreDifference()
    {
        // Disabling the component stops FixedUpdate, which freezes any running pulse; it does not
        // hide the sprite or the cursor.
        enabled = false;
    }

    public void DifferenceFound()
    {
        _mg.FoundDifference(this);
        _cursorObject.SetActive(false);
        _sprite.enabled = !_sprite.enabled;
        _scalingDown = true;
        _sprite.transform.localScale = Vector3.one * 1.5f;
        _spriteMaterial.SetFloat("_Max", 1f);
        _spriteMaterial.SetFloat("_Min", 0.98f);
        _squish.Squish();
    }
}
