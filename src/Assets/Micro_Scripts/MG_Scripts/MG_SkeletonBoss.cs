/*
 * Coordinates the skeleton-boss microgame. Dragged pieces call SetDragWidget and HideWidget
 * through the static Instance. Update grows or shrinks a widget at the grab point and draws a line
 * from it to the cursor. Pieces report hits through OnCollision, which flashes the edge color,
 * removes health and shakes the screen. The game is won when every renderer in _completeSprites is
 * enabled, which pieces do as they are placed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using static MicrogameController;

public class MG_SkeletonBoss : MonoBehaviour
{
    public static MG_SkeletonBoss Instance;

    [SerializeField]
    private Transform _widget;
    [SerializeField]
    private SpriteRenderer _widgetRend;

    [SerializeField]
    private LineRenderer _widgetLine;

    [SerializeField]
    private SpriteRenderer _edgeRend;
    [SerializeField]
    private Color _edgeHitColor;

    [SerializeField]
    private SpriteRenderer[] _completeSprites;

    private bool _showWidget;

    Transform _widgetTarget;
    /// <summary>
    /// The grab point in the target's local space. It is converted back to world space each frame,
    /// so the widget follows the piece as it moves and rotates.
    /// </summary>
    Vector3 _widgetLocalPos;

    Color _origEdgeColor;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _origEdgeColor = _edgeRend.color;
    }

    private void Update()
    {
        _widgetLine.enabled = _showWidget;

        // Scales toward 1 or 0, so the widget pops in and out instead of toggling.
        _widgetRend.transform.localScale = Vector3.Lerp(_widgetRend.transform.localScale, Vector3.one * (_showWidget ? 1 : 0), 10 * Time.deltaTime);
        if (_widgetTarget)
        {
            _widget.transform.position = _widgetTarget.TransformPoint(_widgetLocalPos);
        }

        if (_showWidget)
        {
            // Both ends of the line are offset 2 units along negative z.
            _widgetLine.SetPosition(0, _widget.transform.position + Vector3.back * 2);
            _widgetLine.SetPosition(1, MicrogameController.Instance.Cursor.transform.position + Vector3.back * 2);
        }

        if (MicrogameController.Instance.IsGameBusy())
        {
            // Checked every frame while the game is busy. With an empty _completeSprites array,
            // All is true and the game is won at once.
            if (_completeSprites.All(x => x.enabled))
            {
                MicrogameController.Instance.SetGameState(GameState.Won, false, 1, 1);
            }
        }
        else
        {
            _showWidget = false;
        }
    }

    public void SetDragWidget(Transform target, Vector3 localPos)
    {
        _showWidget = true;
        _widgetTarget = target;
        _widgetLocalPos = localPos;
    }

    public void HideWidget()
    {
        _showWidget = false;
    }

    public void OnCollision()
    {
        StartCoroutine(HitColorCor());
        MicrogameController.Instance.RemoveHealth();
        MicrogameController.Instance.ScreenShake.Shake(0.25f, 4);
    }

    IEnumerator HitColorCor()
    {
        // _origEdgeColor is captured in Start, before any hit, so this restores the color the
        // scene began with.
        _edgeRend.color = _edgeHitColor;
        yield return new WaitForMicroGameSeconds(0.5f);
        _edgeRend.color = _origEdgeColor;
    }
}
