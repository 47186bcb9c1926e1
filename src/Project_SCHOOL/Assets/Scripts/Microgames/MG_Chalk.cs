/*
 * Chalk-tracing microgame. While the mouse button is held, it draws white chalk at the cursor onto
 * a DrawableSprite and marks every target point within _minDistance as reached. Drawing that lands
 * away from all points counts as a wrong placement, and too many of them lose. Every fixed step it
 * also wins once the share of reached points passes _percentageToClear. At start, body parts are
 * shown only when their GameObject name matches a clue the player holds.
 */
using Rewired;
using System.Linq;
using UnityEngine;

public class MG_Chalk : MonoBehaviour
{
    [SerializeField] Transform[] _points;
    [SerializeField] DrawableSprite _draw;
    [SerializeField] float _minDistance;
    /// <summary>
    /// The number of wrong placements tolerated; the next one after this loses.
    /// </summary>
    [SerializeField] int _maxWrongPlacements;
    /// <summary>
    /// A value from 0 to 100 that the reached share must strictly exceed. With 10 points and a
    /// value of 80, 9 reached points win, while 8 give exactly 80 and do not.
    /// </summary>
    [SerializeField] float _percentageToClear;


    [SerializeField] GameObject[] _bodyParts;

    Player _player;
    Point[] _pointsData;
    int _wrongPlacements;
    // Start is called before the first frame update
    void Start()
    {
        _player = ReInput.players.GetPlayer(0);
        _pointsData = _points.Select(x => new Point(x)).ToArray();
        _bodyParts.ForEach(x => x.SetActive(MainCameraScript.Instance.GameInfo.HasClue(x.name)));
    }

    void Update()
    {
        // Skipped while time is paused. Draw also runs from FixedUpdate, so input is handled in
        // both loops.
        if(Time.timeScale > 0)
            Draw();
    }


    private void Draw()
    {
        if (_player.GetButtonDown("Mouse Click"))
        {
            SoundManagerScript.Instance.PlaySound("chalk", loop: true);
        }

        if (_player.GetButtonUp("Mouse Click"))
        {
            SoundManagerScript.Instance.StopSound("chalk");
        }

        if (_player.GetButton("Mouse Click"))
        {
            // The draw happens even after the game has ended; only the point and mistake tracking
            // below is limited to a busy game.
            bool hit = _draw.DrawAtPosition(MicrogameController.Instance.Cursor.transform.position, 8, 8, Color.white);
            if (MicrogameController.Instance.IsGameBusy())
            {
                var getPoint = _pointsData.Where(x => Vector2.Distance(x.transf.position, MicrogameController.Instance.Cursor.transform.position) < _minDistance).ToArray();
                // A mistake needs both no point in range and a hit reported by the draw. It is
                // counted on every Draw call rather than once per stroke, so holding the button
                // off the points keeps raising the count.
                if (getPoint.Length == 0 && hit)
                {
                    _wrongPlacements++;
                    if (_wrongPlacements > _maxWrongPlacements)
                    {
                        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);

                    }

                }
                if (getPoint.Length != 0)
                {
                    foreach (Point p in getPoint)
                    {
                        // Points stay reached once touched, so the same point can be passed over
                        // again freely.
                        p.reached = true;
                    }
                }
            }

        }
    }

    private void FixedUpdate()
    {
        Draw();
        // Average throws on an empty sequence, so _points must not be empty. Reached points count
        // as 1, so the result is the reached share times 100.
        float hitPercentage = (float)_pointsData.Average(x => x.reached ? 1 : 0) * 100;
        Debug.Log(hitPercentage);

        if (hitPercentage > _percentageToClear)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);

        }

    }

    /// <summary>
    /// Pairs a target transform with a reached flag. It is a class, so setting reached on a point
    /// taken from the filtered array updates the same object stored in _pointsData.
    /// </summary>
    class Point
    {
        public Transform transf;
        public bool reached;
        public Point(Transform transf)
        {
            this.transf = transf;
        }
    }

}
