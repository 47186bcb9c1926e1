/*
 * Moves one rising zombie for the shooter game. Start places it at a random x within the limit set
 * by the previous spawn's position. FixedUpdate eases its upward velocity back toward a set speed.
 * It destroys the zombie below _minY and loses the game once it climbs past _loseY. Shoot knocks
 * the zombie downward by subtracting an impulse from that velocity.
 */
using UnityEngine;

public class MG_Zombiewall_Zombie : MonoBehaviour
{
    [SerializeField] float _speed;
    [SerializeField] float _impact;
    [SerializeField] float _dampen;
    [SerializeField] float _minY, _loseY;
    [SerializeField] float _maxDistanceToLastZombie;
    [SerializeField] ShakeScript _shake;
    [SerializeField] SwayScript _sway;
    [SerializeField] float _randXWidth;
    [SerializeField] SoundManagerScript _snd;

    float _vel;
    /// <summary>
    /// Static, so every zombie shares it, and each spawn clamps against the one before. For
    /// example, with last x = 2, a limit of 3 and a random x of -4, the zombie lands at -1.
    /// </summary>
    public static Vector3 _lastSpawnPos;

    void Start()
    {
        var pos = transform.position;
        pos.x = Random.Range(-_randXWidth, _randXWidth);
        pos.x = Mathf.Clamp(pos.x, _lastSpawnPos.x - _maxDistanceToLastZombie, _lastSpawnPos.x + _maxDistanceToLastZombie);
        transform.position = pos;
        _lastSpawnPos = transform.position;
        _vel = _speed * MicrogameController.deltaTime;
        _snd.PlaySound("popup");
    }

    void FixedUpdate()
    {

        if (MicrogameController.Instance.IsGameBusy())
        {

            // Velocity is eased back toward the rising speed, so a shot's push fades and the
            // zombie climbs again.
            _vel = Mathf.Lerp(_vel, _speed * MicrogameController.deltaTime, _dampen * MicrogameController.deltaTime);

            var p = transform.position;
            p.y += _vel * MicrogameController.deltaTime;

            // Enough hits drive the velocity negative and the zombie sinks; below _minY it is
            // removed, which also frees a spawn slot in MG_Zombiewall.
            if (p.y <= _minY)
            {
                Destroy(gameObject);
            }

            transform.position = p;

            _sway.TotalScale = Mathf.Lerp(_sway.TotalScale, 1, _dampen * MicrogameController.deltaTime);

            // This check runs every busy step, so SetGameState and the shake repeat until the game
            // stops being busy.
            if (transform.position.y > _loseY)
            {
                MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
                _shake.Shake(0.15f, 0);
            }
        }
    }

    public void Shoot()
    {
        // Scaled by timeScale, so the knock-back stays in step with the game's speed.
        _vel = _vel + (-_impact * MicrogameController.timeScale);
        _shake.Shake();
        _snd.PlaySound("hurt",randomPitch: true);
    }
}
