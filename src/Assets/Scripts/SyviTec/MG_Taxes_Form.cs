/*
 * A tax form that MG_Taxes stamps red or green at random. It shows a matching stamp color and
 * shape, and slides sideways when pushed, with its velocity damped each physics step.
 */
using MyBox;
using UnityEngine;

public class MG_Taxes_Form : MonoBehaviour
{
  [SerializeField] private SpriteRenderer _stamp;
  [SerializeField] private Squishy3D _squish;
  [SerializeField] private float _push;
  [SerializeField] private float _dampen;

  [SerializeField] private Color _redColor;
  [SerializeField] private Color _greenColor;
  public bool Red{ get; private set;}
  [SerializeField] private ShakeScript _shake;

  [Space]
  [SerializeField] private Sprite _rectangleSprite;
  [SerializeField] private Sprite _ellipseSprite;
  [SerializeField] private SpriteRenderer _shapeSR;

  
  private Vector2 _vel;

  public void Stamp(float stampValue)
  {
    // stampValue is the chance of green, so 0.33 gives red about two times in three.
    Red = Random.value > stampValue;
    _stamp.gameObject.SetActive(true);
    _stamp.color = Red ? _redColor : _greenColor;
    _shapeSR.sprite = Red ? _rectangleSprite : _ellipseSprite;
    _squish.Squish();
  }

  public void Push(int dir)
  {
    // Pushes add to the current velocity rather than replacing it.
    _vel += Vector2.right * dir * _push;
  }

  private void FixedUpdate()
  {
    transform.position += (Vector3)_vel * MicrogameController.deltaTime;
    // Damping keeps (1 - _dampen*dt) of the speed each step, so the form slows to a stop.
    _vel = Vector3.Lerp(_vel, Vector3.zero, _dampen * Time.deltaTime);
  }

  internal void Shake()
  {
    _shake.Shake(-1,-1);
  }
}
