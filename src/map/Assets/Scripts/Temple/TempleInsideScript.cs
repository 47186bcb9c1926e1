/*
 * Runs an elevator-style floor change. The player is locked, the doors open, the player walks to a
 * door point, and the doors close while the music switches to a default track. Then the current
 * floor leaves while the named floor is activated and rises into place. Once it arrives, the doors
 * reopen, that floor's music plays, the player walks out and control returns. _currentFloor tracks
 * which element of _floors is showing, and its index picks both the next floor and the music.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TempleInsideScript : MonoBehaviour
{
    [SerializeField] private TempleFloorScript[] _floors;
    [SerializeField] private TempleFloorScript _currentFloor;
    [SerializeField] private SlidingDoorScript[] _doors;

    [SerializeField] private Transform _playerDoorTarget;
    [SerializeField] private Transform _playerLeaveDoorTarget;
    [SerializeField] private AudioClip[] _bgms;
    [SerializeField] private AudioClip _defaultBGM;
    [SerializeField] private SoundManagerScript _snd;


    public void ChangeToFloor(string floorName)
    {
        StartCoroutine(ChangeToFloorCor(floorName));
    }

    /// <summary>
    /// Cycles through floors 1 to the last and skips index 0; from the last floor it wraps back to
    /// 1. If _currentFloor is not in the array, IndexOf gives -1, so the next floor is 0.
    /// </summary>
    public void MoveToNextFloor()
    {
        var i = System.Array.IndexOf(_floors, _currentFloor);

        if(i >= _floors.Length - 1)
            i = 1;
        else
            i++;
        
        ChangeToFloor(_floors[i].name);
    }

    IEnumerator ChangeToFloorCor(string floorName)
    {
        PlayerScript.CanMove = false;
        _doors.ForEach(x => x.Slide(true));

        yield return new WaitForSeconds(1f);

        PlayerScript.Instance.MoveToPosition(_playerDoorTarget.position);

        yield return new WaitForSeconds(1f);

        _doors.ForEach(x => x.Slide(false));
        BGMCrossFadeScript.Instance.FadeTo(_defaultBGM);

        yield return new WaitForSeconds(1f);

        _snd.PlaySound("elevator");

        // The old floor is not awaited: it moves to its down offset and deactivates itself while
        // the new floor arrives.
        _currentFloor.MoveFloor(true, false);

        Debug.Log("name: " + floorName);

        // First throws if no floor has the given name.
        _currentFloor = _floors.First(x => x.name == floorName);

        _currentFloor.gameObject.SetActive(true);
        // Yielding the returned coroutine waits until the new floor has settled, including the
        // shake and pivot steps that follow its arrival.
        yield return _currentFloor.MoveFloor(false, true);

        _doors.ForEach(x => x.Slide(true));

        var i = System.Array.IndexOf(_floors, _currentFloor);

        // Floor 0 keeps the default music, and floor i uses _bgms[i - 1]; for example, floor 2
        // plays _bgms[1].
        if(i > 0)
            BGMCrossFadeScript.Instance.FadeTo(_bgms[i - 1]);
        

        yield return new WaitForSeconds(1f);

        PlayerScript.Instance.MoveToPosition(_playerLeaveDoorTarget.position, true);

        yield return new WaitForSeconds(1f);

        _doors.ForEach(x => x.Slide(false));
        PlayerScript.CanMove = true;
    }
}
