/*
 * Mirrors a controller or keyboard on screen. Each child of the button parent, or of this object,
 * is a highlight named after an input action, and a leading '-' means that action's negative
 * direction. Rewired press and release events find the matching highlight and show or hide it. A
 * press also squishes and wobbles the object, plays a sound and briefly swaps the flash graphic's
 * shader. A count of held buttons decides whether Update fades the flash colour toward opaque or
 * transparent.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ControlsScript : MonoBehaviour
{
    [SerializeField]
    private Image _flash;

    [SerializeField]
    private SpriteRenderer _flashSprite;

    [SerializeField]
    private Transform _buttonParent;

    [SerializeField]
    private SoundManagerScript _snd;

    [SerializeField]
    private AnimationCurve animation;

    private float _rotAmpl;

    private Squishy3D _squish;

    private Player _player;

    private Shader _defaultShader;
    private Shader _defaultSpriteShader;
    private Shader _flashShader;
    private Shader _flashSpriteShader;

    private Coroutine _flashCor;

    private bool _hold;

    private float animationProgress;
    private Color colorOpaque;
    private Color colorTransparent;

    private List<ControlDef> controlDefs;

    private struct ControlDef
    {
        public string Code;
        public bool Negative;
        public GameObject GameObject;

    }

    private int pressedKeysCount;


    private void Awake()
    {
        _player = ReInput.players.GetPlayer(0);

        if (_flash)
        {
            // Makes a per-object material copy so the shader swaps in FlashCor don't alter the
            // shared asset. OnDestroy destroys these copies.
            _flash.material = new Material(_flash.material);
            _defaultShader = _flash.material.shader;
        }

        if (_flashSprite)
        {
            var matInstance = _flashSprite.sharedMaterial;
            matInstance = new Material(matInstance);
            _flashSprite.material = matInstance;
            _defaultSpriteShader = matInstance.shader;
        }
        _flashShader = Shader.Find("GUI/Text Shader");
        _flashSpriteShader = Shader.Find("GUI/Text Shader");

        controlDefs = new List<ControlDef>();
        foreach (Transform button in _buttonParent ?? transform)
        {
            ControlDef def = new ControlDef {GameObject = button.gameObject};
            // Example: a child named "-Horizontal" gets Code "Horizontal" with Negative set to
            // true, so only negative-direction events for that action light it.
            bool negative = button.name.ToCharArray()[0] == '-';
            def.Negative = negative;
            def.Code = negative ? button.name.Substring(1) : button.name;
            controlDefs.Add(def);
        }

        // The delegates are registered on the player, not on this component, so they can arrive
        // while this object is inactive. ProcessButtonDown therefore checks activeInHierarchy, and
        // OnDestroy removes the delegates.
        _player.AddInputEventDelegate(OnButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed);
        _player.AddInputEventDelegate(OnButtonDownNegative, UpdateLoopType.Update,
            InputActionEventType.NegativeButtonJustPressed);
        _player.AddInputEventDelegate(OnButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased);
        _player.AddInputEventDelegate(OnButtonUpNegative, UpdateLoopType.Update,
            InputActionEventType.NegativeButtonJustReleased);

        colorOpaque = new Color(1f, 1f, 1f, 1f);
        colorTransparent = new Color(1f, 1f, 1f, 0f);

    }

    private void OnDestroy()
    {
        _player.RemoveInputEventDelegate(OnButtonDown);
        _player.RemoveInputEventDelegate(OnButtonUp);
        _player.RemoveInputEventDelegate(OnButtonDownNegative);
        _player.RemoveInputEventDelegate(OnButtonUpNegative);
        if (_flash) Destroy(_flash.material);
        if (_flashSprite) Destroy(_flashSprite.sharedMaterial);
    }

    private void ProcessButtonDown(ControlDef controlDef)
    {
        // A press ignored here leaves the highlight hidden, so ProcessButtonUp skips the matching
        // release and pressedKeysCount stays balanced.
        if (!gameObject.activeInHierarchy) return;
        controlDef.GameObject.SetActive(true);
        _squish.Squish();
        // Resetting progress to 0 replays the wobble curve in Update with amplitude 5.
        _rotAmpl = 5;
        animationProgress = 0;
        _snd?.PlaySound("key");
        if (_flash || _flashSprite)
        {
            if (_flashCor != null)
                StopCoroutine(_flashCor);
            _flashCor = StartCoroutine(FlashCor());
            if (_flash) _flash.color = Color.white;
            if (_flashSprite) _flashSprite.color = Color.white;
        }

        ++pressedKeysCount;
        // pressedKeysCount tracks the highlights currently shown. With two held and one released
        // it is 1, and _hold stays true.
        _hold = pressedKeysCount > 0;
    }

    private void ProcessButtonUp(ControlDef controlDef)
    {
        if (!controlDef.GameObject.activeSelf) return;
        controlDef.GameObject.SetActive(false);
        --pressedKeysCount;
        _hold = pressedKeysCount > 0;

        // A release clears the flash colour at once, even while other buttons are held. Update
        // eases it back toward opaque only while animationProgress is still below 1.
        if (_flashSprite) _flashSprite.color = Color.clear;
        if (_flash) _flash.color = Color.clear;
    }

    private void OnButtonDown(InputActionEventData data)
    {
        // Only the first non-negative highlight whose Code matches the action name is handled;
        // negative ones are left to OnButtonDownNegative.
        for (int i = 0; i < controlDefs.Count; ++i)
        {
            if (controlDefs[i].Negative) continue;
            if (data.actionName == controlDefs[i].Code)
            {
                ProcessButtonDown(controlDefs[i]);
                return;
            }
        }
    }

    private void OnButtonUp(InputActionEventData data)
    {
        for (int i = 0; i < controlDefs.Count; ++i)
        {
            if (controlDefs[i].Negative) continue;
            if (data.actionName == controlDefs[i].Code)
            {
                ProcessButtonUp(controlDefs[i]);
                return;
            }
        }
    }

    private void OnButtonDownNegative(InputActionEventData data)
    {
        for (int i = 0; i < controlDefs.Count; ++i)
        {
            if (!controlDefs[i].Negative) continue;
            if (data.actionName == controlDefs[i].Code)
            {
                ProcessButtonDown(controlDefs[i]);
                return;
            }
        }
    }

    private void OnButtonUpNegative(InputActionEventData data)
    {
        for (int i = 0; i < controlDefs.Count; ++i)
        {
            if (!controlDefs[i].Negative) continue;
            if (data.actionName == controlDefs[i].Code)
            {
                ProcessButtonUp(controlDefs[i]);
                return;
            }
        }
    }

    private void Start()
    {
        _squish = GetComponent<Squishy3D>();
    }

    private IEnumerator FlashCor()
    {
        if (_flash)
            _flash.material.shader = _flashShader;
        if (_flashSprite)
            _flashSprite.material.shader = _flashSpriteShader;
        // The swapped shader stays for 0.05 s. A new press stops any running flash first, so the
        // latest coroutine is the one that restores the default shaders.
        yield return new WaitForSeconds(0.05f);
        if (_flash)
            _flash.material.shader = _defaultShader;
        if (_flashSprite)
            _flashSprite.material.shader = _defaultSpriteShader;
        _flashCor = null;
    }

    private void Update()
    {
        // animationProgress rises by deltaTime each frame, so the wobble and colour fade run for
        // about one second after the last press and then stop.
        if (animationProgress >= 1) return;
        var value = animation.Evaluate(animationProgress);
        // The Z rotation is 5 × curve value × sin(unscaledTime × 30): an oscillation whose size
        // follows the curve.
        transform.localEulerAngles = Vector3.forward *(_rotAmpl * value) * Mathf.Sin(Time.unscaledTime * 30);

        if (_flash != null)
            _flash.color = Color.Lerp(_flash.color, _hold ? colorOpaque : colorTransparent, value);
        if (_flashSprite != null)
            _flashSprite.color = Color.Lerp(_flashSprite.color, _hold ? colorOpaque : colorTransparent, value);

        animationProgress += Time.deltaTime;
    }
}
