/*
 * A melon that slides right at a random speed and loses the microgame if it passes _maxX unsliced.
 * When Slice is called, it marks the melon sliced and swaps the whole melon for two halves. Those
 * halves are pushed apart by a velocity that starts at 1 and eases toward zero. The Sliced flag
 * also tells the blade to skip this melon.
 */
using UnityEngine;

public class MG_Guillotine_Melon : MonoBehaviour
{
    [SerializeField] private Vector2 _speedRange;
    [SerializeField] private GameObject _unsliced;
    [SerializeField] private GameObject _slicedLeft;
    [SerializeField] private GameObject _slicedRight;
    [SerializeField] private float _maxX;
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private ShakeScript _shake;

    public bool Sliced { get; private set; }

    float _speed;

    float _slicedVel;

    void Start()
    {
        _speed = Random.Range(_speedRange.x, _speedRange.y);
    }

    void FixedUpdate()
    {
        if (MicrogameController.Instance.IsGameBusy())
        {
            transform.position += (Vector3.right * _speed * MicrogameController.deltaTime);
        
            // The halves drift apart, one left-down and one right-up, while the melon itself keeps
            // moving right.
            if(_slicedLeft.activeSelf)
            {
                _slicedLeft.transform.localPosition += new Vector3(-2f, -0.5f) * _slicedVel * MicrogameController.deltaTime;
                _slicedRight.transform.localPosition += new Vector3(2f, 0.5f) * _slicedVel * MicrogameController.deltaTime;
                _slicedVel = Mathf.Lerp(_slicedVel, 0, 1 * Time.deltaTime);
            }

            // The loss check applies only to unsliced melons, so a sliced melon can pass _maxX
            // freely.
            if(transform.position.x > _maxX && !Sliced)
            {
                MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
                _shake.Shake(-1, -1);
            }
        }
        
    }

    public void Slice()
    {
        Sliced = true;
        _unsliced.gameObject.SetActive(false);
        _slicedLeft.SetActive(true);
        _slicedRight.SetActive(true);
        _slicedVel = 1;
        // A melon cut while left of x = 0 snaps to x = 0.
        if (transform.position.x < 0)
        {
            Vector3 pos = transform.position;
            pos.x = 0;
            transform.position = pos;
        }
        _squish.Squish();
    }
}
