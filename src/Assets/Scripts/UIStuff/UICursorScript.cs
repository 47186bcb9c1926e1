/*
 * Moves a menu cursor toward the selected button's pivot and matches the menu's fade. It also
 * reacts to menu events: OnMenuActivate snaps it into place, OnChangeSelection squishes it, and
 * OnSelectOption squishes it and briefly flashes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICursorScript : MonoBehaviour
{
    [SerializeField] private float _speed;
    [SerializeField] private MenuControllerScript _menu;
    [SerializeField] private CanvasGroup _group;
    [SerializeField] private Squishy3D _squish;

    [SerializeField] private Image _image;
    [SerializeField] private SpriteRenderer _rend;

    private Shader _defaultShader;

    /// <summary>
    /// Each cursor gets its own material copy, so the flash's shader swap leaves the shared
    /// material alone. If both renderers are set, the saved shader is the sprite renderer's.
    /// </summary>
    private void Awake()
    {
        if (_image)
        {
            _image.material = new Material(_image.material);
            _defaultShader = _image.material.shader;
        }

        if (_rend)
        {
            _rend.material = new Material(_rend.material);
            _defaultShader = _rend.material.shader;
        }
    }

	public void OnMenuActivate(MenuButtonScript initPos)
	{
		SetPosition(initPos);
	}

    public void OnChangeSelection()
    {
        _squish.Squish();
    }

    public void OnSelectOption()
    {
        _squish.Squish(0.6f, amt: 20, turnSpeed: 4);
        StartCoroutine(FlashCor(0.1f));
    }

    /// <summary>
    /// Swaps in the built-in GUI/Text Shader, which draws the graphic as a flat silhouette of its
    /// tint, for the given seconds, then restores the saved shader.
    /// </summary>
    private IEnumerator FlashCor(float time)
    {
        if (_image)
        {
            _image.material.shader = Shader.Find("GUI/Text Shader");
        }

        if (_rend)
        {
            _rend.material.shader = Shader.Find("GUI/Text Shader");
        }

        yield return new WaitForSeconds(time);

        if (_image)
        {
            _image.material.shader = _defaultShader;
        }

        if (_rend)
        {
            _rend.material.shader = _defaultShader;
        }
    }


    private void FixedUpdate()
    {
        if(_menu && _menu.IsActivated())
		{
        	// Closes a speed*step fraction of the gap each fixed step; the cast requires the
        	// current selection to be a MenuButtonScript.
        	transform.position = Vector3.Lerp(transform.position, ((MenuButtonScript)_menu.GetCurrentSelected()).CursorPivot.transform.position, _speed * Time.deltaTime);
		}

        if (_group)
        {
            _group.alpha = _menu.GetGroupAlpha();
        }
    }

    internal void SetPosition(MenuButtonScript button)
	{
		transform.position = button.CursorPivot.transform.position;
	}

	internal void SetMenu(MenuControllerScript menu)
	{
		_menu = menu;
	}
}
