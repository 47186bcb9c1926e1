/*
 * Drives one table through its cycle: a customer is seated, the order timer runs, overtime
 * follows, and the player clicks the tape to start a cooking microgame. A win leads to eating,
 * then dishes, then cleaning. A loss or an expired overtime counts as a mistake and removes the
 * customer. _tableTaken is the occupancy flag the sequencer reads through Taken. It stays true
 * from seating until the dishes are cleaned or a failure frees the table. The coroutine handles
 * _orderCor and _eatingCor double as guards deciding whether SelectOrder and CleanDishes may act.
 */
using System.Collections;
using UnityEngine;

public class RestaurantTable : MonoBehaviour
{
    [Header("game settings")]
    [SerializeField] private float _orderTime;
    [SerializeField] private float _orderOverTime, _overTimeDelay, _eatTime, _cleanTime;
    [SerializeField] private Color _orderColor, _cleanColor, _eatColor;

    [Header("references")]
    [SerializeField] private Squishy3D _squish; 
    [SerializeField] private Transform SitPosition;
    [SerializeField] private GameObject _menu, _food, _dishes;
    [SerializeField] private Light _light;
    [SerializeField] private RadialTimer _timer;
    [SerializeField] private CursorObject _vhsTape, _dishesButton;
    [SerializeField] private GameObject _goodParticle, _badParticle;
    [SerializeField] private Transform _particlePos;
    [SerializeField] CameraTarget _camTarget;

    public Transform PreviewPosition;

    private RestaurantCustomer _customer;
    Coroutine _orderCor, _eatingCor;
    bool _tableTaken;

    /// <summary>
    /// Only a free table reacts to a customer being previewed over it.
    /// </summary>
    public bool TryPreviewCustomer()
    {
        if (_tableTaken)
            return false;

        _squish.Squish();
        return true;
    }

    public void PutCustomer(RestaurantCustomer customer)
    {
        if (!_tableTaken)
        {
            _customer = customer;
            _customer.transform.position = SitPosition.position;
            
            _squish.Squish();
            _tableTaken = true;
            _orderCor = StartCoroutine(OrderCoroutine());
        }
    }

    public void SelectOrder()
    {
        // Needs a running order coroutine, and no other table's microgame in progress, since the
        // sequencer shows one at a time.
        if (_orderCor != null && !RestaurantMicrogameSequencer.Instance.DoingMicrogame)
        {
            StopCoroutine(_orderCor);
            _orderCor = null;

            _vhsTape.IsClickable = false;
            _timer.Interrupt();

            _squish.Squish();
            RestaurantMicrogameSequencer.Instance.DoOrderMicrogame(this);
        }
    }

    public void CleanDishes()
    {
        if (_eatingCor != null)
        {
            RestaurantMicrogameSequencer.Instance.Snd.PlaySoundSimple("cleanstart");
            StopCoroutine(_eatingCor);
            _eatingCor = null;
            _dishesButton.IsClickable = false;
            _timer.Interrupt();
            _squish.Squish();
            StartCoroutine(CleanDishesCor());
        }
    }

    IEnumerator CleanDishesCor()
    {
        // The table is freed only after the cleaning timer completes.
        yield return _timer.StartTimer(_cleanTime, false, 0, _cleanColor);

        _dishes.SetActive(false);
        _tableTaken = false;
        _squish.Squish();

        RestaurantMicrogameSequencer.Instance.Snd.PlaySoundSimple("clean");
    }

    internal bool Taken()
    {
        return _tableTaken;
    }


    internal void MicroGameEnded(bool won)
    {
        StartCoroutine(MicroGameEndedCor(won));
    }

    IEnumerator MicroGameEndedCor(bool won)
    {
        if (won)
        {
            _eatingCor = StartCoroutine(EatingCor());
        }
        else
        {
            Mistake();
            RemoveCustomer();
            // A failed order frees the table at once, with no dishes to clean.
            _tableTaken = false;
        }
        yield break;
    }

    IEnumerator EatingCor()
    {
        _food.SetActive(true);
        _squish.Squish();
        yield return new WaitForSeconds(0.4f);

        // The eating timer runs after a 0.4 second pause for the food to appear.
        yield return _timer.StartTimer(_eatTime, false, 0, _eatColor);
        
        yield return new WaitForSeconds(0.2f);
        _food.SetActive(false);
        _dishes.SetActive(true);
        RemoveCustomer();

        // The customer counts as served here, but the table stays taken until the dishes are
        // cleaned.
        RestaurantMicrogameSequencer.Instance.CustomerServed();
        RestaurantMicrogameSequencer.Instance.Snd.PlaySoundSimple("finish");

        yield return new WaitForSeconds(0.5f);
        // _eatingCor is not cleared when this ends, which is what lets CleanDishes act afterwards.
        _dishesButton.IsClickable = true;
    }

    void Mistake()
    {
        Instantiate(_badParticle, _particlePos.position, Quaternion.identity, transform);

        RestaurantMicrogameSequencer.Instance.RemoveHealth(_camTarget);
        RestaurantMicrogameSequencer.Instance.Snd.PlaySoundSimple("mistake");
        _squish.Squish();
    }

    void Correct()
    {
        Instantiate(_goodParticle, _particlePos.position, Quaternion.identity, transform);
    }

    void RemoveCustomer()
    {
        _customer.RemoveMe();
        _customer = null;
        _squish.Squish();
    }

    IEnumerator OrderCoroutine()
    {
        _menu.SetActive(true);
        _light.enabled = true;
        yield return new WaitForSeconds(0.4f);

        // The normal order window runs while the menu is shown. The tape becomes clickable only
        // afterwards, before the overtime timer.
        yield return _timer.StartTimer(_orderTime, false, 0, _orderColor);

        yield return new WaitForSeconds(0.2f);
        _menu.SetActive(false);
        
        _vhsTape.IsClickable = true;
        yield return new WaitForSeconds(_overTimeDelay);

        yield return _timer.StartTimer(_orderOverTime, true);
        // Cleared before the mistake so a late SelectOrder call does nothing.
        _orderCor = null;
        _vhsTape.IsClickable = false;

        Mistake();
        yield return new WaitForSeconds(1);

        RemoveCustomer();

        _tableTaken = false;
        //lose
    }

    internal void DisableButtons()
    {
        _dishesButton.IsClickable = false;
        _vhsTape.IsClickable = false;
        // Stops every timer and order or eating sequence on this table, which the sequencer uses
        // on game over.
        StopAllCoroutines();
    }
}
