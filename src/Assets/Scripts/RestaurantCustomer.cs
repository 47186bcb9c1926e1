/*
 * Drives one restaurant customer that follows a queue slot from RestaurantMicrogameSequencer, can
 * be picked up, and sits at a RestaurantTable when dropped over one that accepts it. Near the
 * front of the queue it runs a RadialTimer in overtime mode, and picking it up pauses that timer.
 * When the timer runs out, RemoveMe charges a mistake if the customer is still in line, then
 * floats the customer upward and destroys it. Trigger enter and exit track which table the
 * customer currently overlaps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyBox;

public class RestaurantCustomer : MonoBehaviour
{
    [SerializeField] float _waitTimeDelay;
    [SerializeField] float _waitTime;
    [Space]
    [SerializeField] RadialTimer _timer;
    [SerializeField] Transform _pickupPivot;
    [SerializeField] Vector3 _pickupPos;
    [SerializeField] SwayScript _pickupSway;
    [SerializeField] NPCScript _npc;
    [SerializeField] Squishy3D _squish;
    [SerializeField] CursorObject _cursorObj;
    [SerializeField] GameObject _failedParticlePrefab;
    [SerializeField] Transform _failedParticlePosition;
    [SerializeField] CameraTarget _camTarget;

    bool _pickup;
    RestaurantTable _tableCol;
    Vector3 _pickedUpPos;
    /// <summary>
    /// Fractional queue position that eases toward the sequencer's line index; values below 0.3
    /// count as the front of the line.
    /// </summary>
    public float LineIndexLerp { private get; set; }
    bool _moveUpwards;
    float _upVel;
    bool _onTable;
    bool _enteredDoor;
    /// <summary>
    /// Starts true so a new customer walks the queue at once; cleared while held or seated, and
    /// restored when dropped away from a table.
    /// </summary>
    bool _waitingInLine = true;

    void Start()
    {
        _npc.Randomize();
    }

    public void OnPickup()
    {
        _waitingInLine = false;
        _pickup = true;
        _squish.Squish();
        _npc.SwitchBodyTypeWithSameIndex(NPCScript.Category.CityCitizenPickedUp);
        _pickedUpPos = transform.position;
        _timer.PauseTimer();
        RestaurantMicrogameSequencer.Instance.Snd.PlaySoundSimple("pickup");
    }

    public void OnLetGo()
    {
        _timer.Resume();
        _pickup = false;
        _squish.Squish();
        _npc.SwitchBodyTypeWithSameIndex(NPCScript.Category.CityCitizen);
        // Seating needs an overlapped table that still accepts a customer; otherwise the customer
        // goes back to following the queue.
        if (_tableCol && _tableCol.TryPreviewCustomer())
        {
            _tableCol.PutCustomer(this);
            _cursorObj.IsClickable = false;
            _pickupPivot.localPosition = Vector3.zero;
            _npc.SwitchBodyTypeWithSameIndex(NPCScript.Category.CityCitizenSitting);
            RestaurantMicrogameSequencer.Instance.RemoveCustomerFromQueue(this);
            _waitingInLine = false;
            _onTable = true;
            RestaurantMicrogameSequencer.Instance.Snd.PlaySoundSimple("down");
        }
        else
        {
            _waitingInLine = true;
        }
    }

	private void FixedUpdate()
	{
        // Freezes movement and timer handling while a microgame is shown.
        if (MainCameraScript.Instance.ShowingMicroGameDuringGameplay)
            return;
        // Once seated or away from the front, the timer is interrupted every step, so only the
        // customer at the front loses time.
        if (!_onTable && LineIndexLerp < 0.3f)
        {
            if (!_enteredDoor)
            {
                RestaurantMicrogameSequencer.Instance.Snd.PlaySoundSimple("enter");
                _enteredDoor = true;
            }
            // The IsTiming check keeps the timer from restarting each step; when it finishes,
            // RemoveMe runs as the callback.
            if (!_timer.IsTiming())
                _timer.StartTimer(_waitTime, true, _waitTimeDelay, default, RemoveMe);
        }
        else
            _timer.Interrupt();
		if (_waitingInLine)
		{
            // The index moves at 4 per second, so stepping from slot 2 to slot 1 takes 0.25 s; the
            // position then eases toward that point on the line.
            LineIndexLerp = Mathf.MoveTowards(LineIndexLerp, RestaurantMicrogameSequencer.Instance.GetLineIndex(this), 4 * Time.deltaTime);
            transform.position = Vector3.Lerp(transform.position, RestaurantMicrogameSequencer.Instance.GetLinePos(LineIndexLerp), 8 * Time.deltaTime);
        }
        if (_moveUpwards)
        {
            // While leaving, upward speed grows by 1 per second each step, and the early return
            // skips all pickup handling.
            _upVel += 1 * Time.deltaTime;
            transform.position += Vector3.up * _upVel; 
            return;
        }
        // While held over an accepting table, the pivot eases toward the table's preview spot
        // instead of the usual pickup offset.
        if (_tableCol && _pickup && _tableCol.TryPreviewCustomer())
        {
            _pickupPivot.position = Vector3.Lerp(_pickupPivot.position, _tableCol.PreviewPosition.position, 10 * Time.deltaTime);
            return;
        }
        else
        {
            _pickupPivot.localPosition = Vector3.Lerp(_pickupPivot.localPosition, _pickup ? _pickupPos : Vector3.zero, 10 * Time.deltaTime);
        }
        _pickupSway.TotalScale = Mathf.Lerp(_pickupSway.TotalScale, _pickup ? 1 : 0, 10 * Time.deltaTime);
	}

	internal void RemoveMe()
	{
        StartCoroutine(RemoveCor());
    }

    System.Collections.IEnumerator RemoveCor()
	{
        // Only a customer still in line counts as a failure with sound, particles, queue removal
        // and lost health; otherwise it just squishes and floats away.
        if (_waitingInLine)
		{
            RestaurantMicrogameSequencer.Instance.Snd.PlaySoundSimple("mistake");
            Instantiate(_failedParticlePrefab, _failedParticlePosition.position, Quaternion.identity);
            RestaurantMicrogameSequencer.Instance.RemoveCustomerFromQueue(this);
            RestaurantMicrogameSequencer.Instance.RemoveHealth(_camTarget);
            _waitingInLine = false;
        }
        _squish.Squish(0.6f, -99, -99);
        yield return new WaitForSeconds(0.2f);
        _moveUpwards = true;
        yield return new WaitForSeconds(2);
        Destroy(gameObject);
	}

	private void OnTriggerEnter(Collider other)
    {
        var t = other.GetComponent<RestaurantTable>();
        if (t)
		{
            _tableCol = t;
        }
    }

    internal CameraTarget GetCamTarget()
	{
        return _camTarget;
	}

	private void OnTriggerExit(Collider other)
	{
        // Clears the remembered table only when leaving that same table, so exiting a different
        // overlapping table keeps the current one.
        if (other.GetComponent<RestaurantTable>() == _tableCol)
		{
            _tableCol = null;
        }
	}
}
