/*
 * Makes a blood droplet that falls with growing speed. After a random lifetime it fades toward
 * transparent at a random rate. It destroys itself once it is nearly invisible while the game is
 * running.
 */
using System.Collections;
using UnityEngine;

public class MG_HotDog_Droplet : MonoBehaviour {
    [SerializeField] Vector2 _fadeSpeedRange, _lifeTimeRange;
    [SerializeField] float _speed;
    [SerializeField] SpriteRenderer _rend;

    float _fadeSpeed;
    Color _clearCol;

    bool _fade;

    float _vel;

    private void Start() {
        _fadeSpeed = Random.Range(_fadeSpeedRange.x, _fadeSpeedRange.y);
        _clearCol = new Color(1, 1, 1, 0);
        StartCoroutine(DropletCor());
    }

    IEnumerator DropletCor() {
        yield return new WaitForSeconds(Random.Range(_lifeTimeRange.x, _lifeTimeRange.y));
        _fade = true;

        // Destruction waits until alpha is at most 0.02, because the lerp below only approaches
        // zero and never reaches it.
        yield return new WaitUntil(() => MicrogameController.Instance.IsGameBusy() && _rend.color.a <= 0.02f);
        Destroy(gameObject);

    }

    private void FixedUpdate() {
        if(_fade)
            _rend.color = Color.Lerp(_rend.color, _clearCol, _fadeSpeed * Time.deltaTime);

        // Speed grows each step, so the droplet falls faster over time.
        _vel += _speed * Time.deltaTime;
        transform.position += Vector3.down * _vel * Time.deltaTime;
    }
}
