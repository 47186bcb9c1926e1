/*
 * Runs a melon-slicing microgame: melons spawn and slide right, and any direction press drops the
 * blade to cut the rightmost unsliced melon inside its trigger. MelonsCor spawns random melon
 * prefabs at random intervals until 1.5 seconds remain. The trigger callbacks keep
 * _melonsColliding in sync with melons overlapping the blade. Update fires the blade, buffers
 * early presses, and sets a short flash timer; FixedUpdate counts down the timers and returns the
 * blade.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_Guillotine : MonoBehaviour
{
    [SerializeField] SoundManagerScript _snd;

    [SerializeField] private Vector2 _timeBetweenMelonsRange;
    [SerializeField] private float _cooldown;
    [Space]
    [SerializeField] private GameObject[] _melons;
    [SerializeField] private Transform _guillotine;
    [SerializeField] private Transform _guillotineTarget;
    [SerializeField] private GameObject _flash;

    HashSet<MG_Guillotine_Melon> _melonsColliding = new HashSet<MG_Guillotine_Melon>();

    Vector3 _startPos;
    float _flashTimer;

    float _cooldownTimer;
    bool _queueInput;

    void Start()
    {
        _startPos = _guillotine.position;
        StartCoroutine(MelonsCor());
    }

    IEnumerator MelonsCor()
    {
        yield return new WaitForMicroGameSeconds(1f);

        // Spawning stops once 1.5 seconds or less remain.
        while (MicrogameController.Instance.IsGameBusy() && MicrogameController.Instance.GetRemainingTime() > 1.5f)
        {
            // Each spawn is a randomly chosen prefab, parented to this object while keeping its
            // world position.
            Instantiate(_melons.Shuffle().First(), transform, true);
            yield return new WaitForMicroGameSeconds(Random.Range(_timeBetweenMelonsRange.x, _timeBetweenMelonsRange.y));
        }
    }

    void FixedUpdate()
    {
        // While the flash timer runs, the blade stays at its dropped position; it eases back to
        // the start only after the flash has ended.
        if (_flashTimer > 0)
        {
            _flashTimer -= Time.deltaTime;
            if (_flashTimer <= 0)
            {
                _flash.gameObject.SetActive(false);
            }
        }
        else
        {
            _guillotine.transform.position = Vector3.Lerp(_guillotine.transform.position, _startPos, 5 * MicrogameController.deltaTime);
        }

        _cooldownTimer -= MicrogameController.deltaTime;
    }

    void Update()
    {
        // _queueInput replays a buffered press on the first frame the cooldown allows.
        if (MicrogameController.Instance.AnyDirectionDown() || _queueInput)
        {
            if (_cooldownTimer <= 0)
            {
                _guillotine.transform.position = _guillotineTarget.position;

                MicrogameController.Instance.ScreenShake.Shake(0.05f, 8f);

                // Ordering by x and reversing picks the unsliced melon furthest to the right,
                // which is the one closest to escaping.
                var target = _melonsColliding.Where(x => !x.Sliced).OrderBy(x => x.transform.position.x).Reverse().FirstOrDefault();
                if (target)
                {
                    _flash.gameObject.SetActive(true);
                    _flashTimer = 0.05f;

                    target.Slice();
                    _snd.PlaySound("meloncut");
                }
                _cooldownTimer = _cooldown;
                _queueInput = false;
                _snd.PlaySound("blade");
            }
            else if(_cooldownTimer <= 0.2f)
            {
                _queueInput = true;
            }

        }
    }

    /// <summary>
    /// The HashSet ignores a repeated add of the same melon.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        var melon = collision.GetComponent<MG_Guillotine_Melon>();
        if (melon)
        {
            _melonsColliding.Add(melon);
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        var melon = collision.GetComponent<MG_Guillotine_Melon>();
        if (melon)
        {
            if (_melonsColliding.Contains(melon))
            {
                _melonsColliding.Remove(melon);
            }
        }
    }



}
