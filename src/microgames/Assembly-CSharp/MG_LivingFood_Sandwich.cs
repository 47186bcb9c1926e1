/*
 * An enemy that drifts left at _speed while bobbing on a sine wave around its starting height. If
 * _fireRate is positive, it fires a bullet every _fireRate seconds once it is left of x = 6.
 * Touching the fork, or a bullet still held on the fork, flashes the sandwich and loses the game
 * through MG_LivingFood.ForkCol. Player bullets call DepleteHealth. Movement pauses during a hurt
 * flash, and the sandwich is destroyed when the flash ends with health at zero or below.
 */
using System.Collections;
using UnityEngine;

public class MG_LivingFood_Sandwich : MonoBehaviour {
    [SerializeField] private float _amplitude;
    [SerializeField] private float _frequency;
    [SerializeField] private float _speed;

    [SerializeField] private float _fireRate;

    [SerializeField] private int _health;

    [SerializeField] private SpriteRenderer[] _rends;
    [SerializeField] private ShakeScript _shake;
    [SerializeField] private Squishy3D _squish;

    [SerializeField] private GameObject _bulletPrefab;
    [SerializeField] private Transform _bulletSpawnPos;
    
    private Shader _defaultShader;
    private Vector3 _startPos;
    private float _randOffset;
    private Coroutine _hurtCor;
    private float _timer;
    
    private void Start() {
        _defaultShader = _rends[0].material.shader;
        _startPos = transform.position;
        // The integer overload returns -10 to 9, which shifts each sandwich's phase so several do
        // not bob in step.
        _randOffset = Random.Range(-10, 10);
        
        if (_fireRate > 0) StartCoroutine(ShootCor());
    }

    private IEnumerator ShootCor() {
        yield return new WaitUntil(() => transform.position.x < 6);
        while (true) {
            // Bullets spawn under the sandwich's parent, so they do not move with the sandwich or
            // get destroyed with it.
            Instantiate(_bulletPrefab, _bulletSpawnPos.position, Quaternion.identity, transform.parent);
            _squish.Squish();
            yield return new WaitForMicroGameSeconds(_fireRate);
        }
    }

    private void Update() {
        if (!MicrogameController.Instance.IsGameBusy()) return;

        if(_hurtCor == null) {
            // _timer advances only while the sandwich is not hurt, so the wave resumes where it
            // paused.
            _timer += MicrogameController.deltaTime;
            
            Vector3 newPos = transform.position;
            newPos.x -= _speed * MicrogameController.deltaTime;
            // Example: amplitude 0.5, frequency 2, timer 1 and offset 3 give y = startY +
            // 0.5*sin(8), about startY + 0.49.
            newPos.y = _startPos.y + _amplitude * Mathf.Sin(_frequency * (_timer + _randOffset));
            transform.position = newPos;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (MicrogameController.Instance.IsGameBusy()) {
            if (collision.gameObject.name == "fork") {
                // Stops the old flash before it can restore the shader or clear _hurtCor; the new
                // run handles both.
                if (_hurtCor != null) {
                    StopCoroutine(_hurtCor);
                }

                _hurtCor = StartCoroutine(HurtCor());
                MG_LivingFood.Instance.ForkCol();
            }

            MG_LivingFood_Bullet bullet = collision.gameObject.GetComponent<MG_LivingFood_Bullet>();
            if (bullet && bullet.IsOnPlayer()) {
                if (_hurtCor != null) {
                    StopCoroutine(_hurtCor);
                }
                _hurtCor = StartCoroutine(HurtCor());
                MG_LivingFood.Instance.ForkCol();
            }
        }
    }

    public void DepleteHealth() {
        // The decrement comes before HurtCor starts, so it sees the new value: health 1 becomes 0,
        // the death sound plays and the sandwich is destroyed after 0.1 s.
        _health--;
        if(_hurtCor != null) StopCoroutine(_hurtCor);
        _hurtCor = StartCoroutine(HurtCor());
    }

    private IEnumerator HurtCor() {
        _rends.ForEach((x) => x.material.shader = Shader.Find("GUI/Text Shader"));
        _shake.Shake(-1, -1);
        if (_health <= 0) SoundManagerScript.Instance.PlaySound("death");
        else SoundManagerScript.Instance.PlaySound("hurt");
        yield return new WaitForSeconds(0.1f);
        
        // On death _hurtCor stays set, so Update does not resume movement before the object is
        // destroyed.
        if (_health <= 0) Destroy(gameObject);
        else {
            _rends.ForEach((x) => x.material.shader = _defaultShader);
            _hurtCor = null;
        }
    }
}
