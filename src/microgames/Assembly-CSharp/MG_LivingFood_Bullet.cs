/*
 * A bullet used by both sides. With _playerBullet set it waits on the fork until MG_LivingFood
 * calls TryShootBullet; otherwise it fires itself from Start. Once shot it moves along x, with
 * acceleration added for player bullets and subtracted for others, and it fades after _lifeTime
 * and is destroyed. A player bullet damages a sandwich it touches and dies with a short flash. An
 * enemy bullet calls MG_LivingFood.ForkCol when it touches the fork or a player bullet still held
 * on it.
 */
using System.Collections;
using UnityEngine;

public class MG_LivingFood_Bullet : MonoBehaviour {
    [SerializeField] private float _initVel;
    [SerializeField] private float _acceleration;
    [SerializeField] private float _fadeSpeed;
    [SerializeField] private float _lifeTime;
    [SerializeField] private float _canShootDelay;
    [SerializeField] private SpriteRenderer _rend;
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private bool _playerBullet;

    private Color _clearCol;
    private bool _fade;

    private float _vel;
    private float _timer;

    private bool _shootBullet;
    private bool _dead;
    
    private Coroutine _bulletCor;
    
    private void Start() {
        _clearCol = new Color(1,1,1,0);
        // Starts at zero scale; FixedUpdate grows it toward 1 so each bullet pops in.
        transform.localScale = Vector3.zero;
        if (!_playerBullet) ShootBullet(transform.parent);
    }

    public bool TryShootBullet(Transform newParent) {
        // _timer counts up from spawn in Update, so a held bullet must wait _canShootDelay seconds
        // before it can be fired.
        if (_timer >= _canShootDelay) {
            ShootBullet(newParent);
            return true;
        }

        return false;
    }
    
    private void ShootBullet(Transform newParent) {
        if (!_playerBullet) SoundManagerScript.Instance.PlaySound("shoot");
        else SoundManagerScript.Instance.PlaySound("fire");
        
        _vel = _initVel;
        _squish.Squish();
        _shootBullet = true;
        _bulletCor = StartCoroutine(BulletCor());
        // For player bullets the new parent is MG_LivingFood's transform, so the bullet no longer
        // follows the fork pivot.
        transform.SetParent(newParent);
    }

    private IEnumerator BulletCor() {
        yield return new WaitForMicroGameSeconds(_lifeTime);
        _fade = true;
        // Waits until alpha falls to 0.02 or below, and only while the game is running, so a
        // bullet is not destroyed once the game has ended.
        yield return new WaitUntil(() => MicrogameController.Instance.IsGameBusy() && _rend.color.a <= 0.02f);
        Destroy(gameObject);
    }

    private void Update() {
        _timer += Time.deltaTime;
    }

    internal bool IsOnPlayer() {
        // True only for a player bullet still waiting on the fork and not yet killed. Enemy
        // bullets and sandwiches treat such a bullet as part of the fork.
        return !_shootBullet && _playerBullet && !_dead;
    }
    
    private void FixedUpdate() {
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, 12 * MicrogameController.deltaTime);
        if (_shootBullet) {
            if (_fade) _rend.color = Color.Lerp(_rend.color, _clearCol, _fadeSpeed * MicrogameController.deltaTime);
            // Example: with _acceleration 10 and a 0.02 s step, a player bullet gains 0.2 speed
            // per step and an enemy bullet loses 0.2.
            _vel += _acceleration * MicrogameController.deltaTime * (_playerBullet ? 1 : -1);
            transform.position += Vector3.right * (_vel * MicrogameController.deltaTime);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        // Ignores contacts while the bullet is not moving and anywhere right of world x = 4.5.
        if (!_shootBullet || transform.position.x > 4.5f) return;
        if (_playerBullet) {
            MG_LivingFood_Sandwich sandwich = collision.gameObject.GetComponentInParent<MG_LivingFood_Sandwich>();
            if (sandwich) {
                sandwich.DepleteHealth();
                // Stopping movement and the lifetime coroutine keeps the bullet from hitting again
                // or starting its fade. DeathCor then flashes and destroys it.
                _shootBullet = false;
                _dead = true;
                StopCoroutine(_bulletCor);
                StartCoroutine(DeathCor());
            }
        }
        else {
            if (MicrogameController.Instance.IsGameBusy()) {
                // The fork is matched by GameObject name, so that object must be named exactly
                // "fork".
                if (collision.gameObject.name == "fork") {
                    MG_LivingFood.Instance.ForkCol();
                }

                MG_LivingFood_Bullet bullet = collision.gameObject.GetComponent<MG_LivingFood_Bullet>();
                if (bullet && bullet.IsOnPlayer()) {
                    MG_LivingFood.Instance.ForkCol();
                }
            }
        }
    }

    private IEnumerator DeathCor() {
        _rend.material.shader = Shader.Find("GUI/Text Shader");
        yield return new WaitForSeconds(0.1f);
        Destroy(gameObject);
    }
}
