/*
 * Player side of a shooter microgame. One of the _levels is enabled at random, and the fork holds
 * one bullet at a time. When no bullet is held and the cooldown has run out, a bullet spawns under
 * _bulletPivot. Pressing horizontal move fires it if the bullet says it is ready, which kicks the
 * fork back and restarts the cooldown. Bullets and sandwiches call ForkCol on a hit, which loses
 * the game and flashes the fork.
 */
using System.Collections;
using System.Linq;
using Rewired;
using UnityEngine;

public class MG_LivingFood : MonoBehaviour {
    public static MG_LivingFood Instance;
    
    [SerializeField] private SoundManagerScript _snd;
    [SerializeField] private Squishy3D _fork;
    [SerializeField] private Transform _bulletPivot;
    [SerializeField] private GameObject _bulletPrefab;
    [SerializeField] private float _createBulletDelay;

    [SerializeField] private MG_LivingFood_Bullet _currentBullet;
    [SerializeField] private Transform _forkPivot;
    [SerializeField] private SpriteRenderer _forkRend;
    [SerializeField] private ShakeScript _forkShake;
    [SerializeField] private GameObject[] _levels;
    
    private Shader _defaultShader;
    private Player _player;

    private float _cooldownTimer;
    private void Awake() {
        Instance = this;
    }

    private void Start() {
        // Exactly one level is activated; First throws if _levels is empty.
        _levels.Shuffle().First().SetActive(true);
        _defaultShader = _forkRend.material.shader;
        _player = ReInput.players.GetPlayer(0);
    }

    private void Update() {
        if (!MicrogameController.Instance.IsGameBusy()) return;
        
        _cooldownTimer -= Time.deltaTime;
        // _cooldownTimer starts at 0, so the first bullet spawns on the first busy frame. It keeps
        // falling below zero while a bullet is held, which is harmless because only <= 0 is
        // checked.
        if (_currentBullet == null && _cooldownTimer <= 0) {
            CreateBullet();
        }

        if (_currentBullet && _player.GetButtonDown("Move Horizontal")) {
            // A successful shot reparents the bullet to this object. A false result means the
            // bullet's own delay has not passed, and the press is ignored.
            if (_currentBullet.TryShootBullet(transform)) {
                _fork.Squish();
                _currentBullet = null;
                _cooldownTimer = _createBulletDelay;
                // Kicks the fork 0.2 units left; the Lerp below pulls it back to the origin,
                // closing 12*deltaTime of the gap each frame.
                _forkPivot.position = Vector3.left * 0.2f;
            }
        }

        _forkPivot.position = Vector3.Lerp(_forkPivot.position, Vector3.zero, 12 * Time.deltaTime);
    }

    internal void ForkCol() {
        // Only hits while the game is running count.
        if (MicrogameController.Instance.IsGameBusy()) {
            _snd.PlaySound("receive damage");
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
            _forkShake.Shake(-1, -1);
            StartCoroutine(FlashCor());
        }
    }

    private IEnumerator FlashCor() {
        // Swapping to GUI/Text Shader for 0.1 s draws the sprites as a solid flash, then the
        // shader saved in Start is restored.
        _forkRend.material.shader = Shader.Find("GUI/Text Shader");
        if (_currentBullet) _currentBullet.GetComponentInChildren<SpriteRenderer>().material.shader = Shader.Find("GUI/Text Shader");
        yield return new WaitForSeconds(0.1f);
        _forkRend.material.shader = _defaultShader;
        if (_currentBullet) _currentBullet.GetComponentInChildren<SpriteRenderer>().material.shader = _defaultShader;
    }

    private void CreateBullet() {
        _currentBullet = Instantiate(_bulletPrefab, _bulletPivot.position, Quaternion.identity, _bulletPivot).GetComponent<MG_LivingFood_Bullet>();
    }
}
