/*
 * Builds and animates an NPC's look from serialized setups. Randomize takes a random body, head,
 * eyes and hat from the setup matching the category, then applies the setup for the colour
 * category. It also runs in the editor, with inspector buttons for randomizing, recolouring and
 * flipping. At runtime it faces the player as seen by the camera, restores the facing stored in
 * Start, and decays the talk sway each step.
 */
using DG.Tweening;
using MyBox;
using System;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class NPCScript : MonoBehaviour
{
    [SerializeField]
    private Category _category;

    [SerializeField]
    private ColorCategory _color;

    [Foldout("Settings", true)]
    [SerializeField]
    private CategorySetups[] _categories;

    [SerializeField]
    private ColorSetups[] _colors;

    [SerializeField]
    private Transform _flipPivot;

    [SerializeField]
    private Squishy3D _squish;

    [SerializeField]
    private SwayScript _talkSway;

    [SerializeField]
    private SpriteRenderer _head, _eyes, _body, _hat;

    [SerializeField]
    private Transform _talkPivot;

    [SerializeField]
    private Material _npcHueColorMaterial, _noColoringMaterial, _threeColorMaterial;

    private Vector3 _defaultScale;

    private int _lastBodyIndex;

    [ButtonMethod]
    public void Randomize()
    {
        // First throws when no setup matches, so each category in use needs an entry; the colour
        // lookup below has the same rule.
        var cat = _categories.First(x => x.category == _category);

        var body = cat.bodies.Shuffle().First();

        // Stored so that SwitchBodyTypeWithSameIndex can take the body in the same slot of another
        // category.
        _lastBodyIndex = cat.bodies.IndexOfItem(body);
        _body.sprite = body.GetComponent<SpriteRenderer>().sprite;

        // The body prefab's first child marks where the talk pivot sits for that body.
        _talkPivot.transform.localPosition = body.transform.GetChild(0).localPosition;

        // A missing or empty list leaves the sprite null, so that part draws nothing.
        _head.sprite = cat.heads?.Shuffle().FirstOrDefault();
        _eyes.sprite = cat.eyes?.Shuffle().FirstOrDefault();
        _hat.sprite = cat.hats?.Shuffle().FirstOrDefault();

        UpdateColors();
    }

    [ButtonMethod]
    private void UpdateColors()
    {
        var colors = _colors.First(x => x.category == _color);

        // Every mode sets body and hat alike, and new material instances keep per-NPC changes off
        // the shared material assets.
        switch (colors.colorMode)
        {
            case ColorMode.NPCHueColoring:
                _body.color = colors.color;
                _hat.color = colors.color;
                _body.material = new Material(_npcHueColorMaterial);
                _hat.material = new Material(_npcHueColorMaterial);
                break;

            case ColorMode.NoColoring:
                _body.color = Color.white;
                _hat.color = Color.white;
                _body.material = new Material(_noColoringMaterial);
                _hat.material = new Material(_noColoringMaterial);
                break;

            case ColorMode.NPCThreeColors:
                _body.color = Color.white;
                _hat.color = Color.white;

                // Only the shader is reused. One randomly chosen trio supplies the line, fill and
                // detail colours of a single new material shared by body and hat.
                var mat = new Material(_threeColorMaterial.shader);
                var trio = colors.threeColorsCol.Value.Shuffle().First();
                mat.SetColor("_LineCol", trio.line);
                mat.SetColor("_Col2", trio.fill);
                mat.SetColor("_Col1", trio.detail);

                _body.material = mat;
                _hat.material = mat;
                break;
        }
    }

    [ButtonMethod]
    private void Flip()
    {
        // Negating X mirrors the NPC, while Y and Z are reset to 1.
        _flipPivot.transform.localScale = new Vector3(_flipPivot.transform.localScale.x * -1, 1, 1);
    }

    private void Start()
    {
        _defaultScale = _flipPivot.localScale;
    }

    [SerializeField]
    private bool _turnToPlayer = true;

    public void TurnToPlayer()
    {
        if (!_turnToPlayer)
            return;

        _squish.Squish();

        // Compares the two positions in camera-local space, so left and right are judged as seen
        // on screen whatever the camera's rotation.
        var thisScreenPos = MainCameraScript.Instance.transform.InverseTransformPoint(transform.position);
        var playerScreenPos = MainCameraScript.Instance.transform.InverseTransformPoint(PlayerScript.Instance.transform.position);

        _flipPivot.localScale = new Vector3(thisScreenPos.x < playerScreenPos.x ? -1 : 1, 1, 1);
    }

    public void TurnToDefault()
    {
        _flipPivot.localScale = _defaultScale;
        _squish.Squish();
    }

    private void FixedUpdate()
    {
        // At a 0.02 s step, 20% of the sway goes each step, leaving about 11% after ten steps (0.2
        // s).
        _talkSway.TotalScale = Mathf.Lerp(_talkSway.TotalScale, 0, 10 * Time.deltaTime);
    }

    public void SwitchBodyTypeWithSameIndex(Category category)
    {
        var cat = _categories.First(x => x.category == category);

        // Uses the index saved by Randomize and throws if the target category has fewer bodies.
        _body.sprite = cat.bodies[_lastBodyIndex].GetComponent<SpriteRenderer>().sprite;
    }

    public enum Category
    {
        SchoolStudent, SchoolStudentSitting, SchoolTeacher, CruiseTraveller, CruiseTravellerSitting, CruiseStaff, CruiseStaffSitting, CityCitizen, CityCitizenSitting, CityCitizenPickedUp, Temple
    }

    private enum ColorCategory
    {
        SchoolStudent, SchoolStaff, SchoolQuest, CruiseTraveller, CruiseStaff, CruiseQuest, CityCitizen, Temple
    }

    private enum ColorMode
    {
        NPCHueColoring, NoColoring, NPCThreeColors
    }

    [Serializable]
    private class CategorySetups
    {
        public Category category;

        public GameObject[] bodies;

        public Sprite[] heads, eyes, hats;
    }

    [Serializable]
    private class ThreeColorCollection : CollectionWrapper<ThreeColorSetup> { }

    [Serializable]
    private class ColorSetups
    {
        public ColorCategory category;

        public ColorMode colorMode;

        [ConditionalField(nameof(colorMode), false, ColorMode.NPCHueColoring)]
        public Color color;

        [ConditionalField(nameof(colorMode), false, ColorMode.NPCThreeColors)]
        public ThreeColorCollection threeColorsCol;
    }

    [Serializable]
    private class ThreeColorSetup
    {
        public Color line, fill, detail;
    }
}
