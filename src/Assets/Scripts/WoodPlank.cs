/*
 * A plank note in a rhythm microgame: it slides toward Destination on the microgame clock and
 * breaks when hit. Hold beats spawn extra planks behind it at start, and a hit breaks them one by
 * one, BarOffset seconds apart. The spawner must set Beat, BarOffset and OffsetMultiplier before
 * Start, and Speed and Destination before movement begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WoodPlank : MonoBehaviour
{
    [SerializeField] private GameObject SpritePrefab;
    public float Speed { get; set; }
    public Transform Destination { get; set; }

    public RhythmSection.Beat Beat { get; set; }

    [SerializeField] List<GameObject> _planks = new List<GameObject>();

    [SerializeField] private float _breakMoveSpeed;
    [SerializeField] private Transform _pivot;
    private bool _breakingPlanks;

    public float BarOffset { get; set; }
    public float OffsetMultiplier { get; set; }

    void Start()
    {
        if (Beat.hold)
        {
            // One extra plank for each whole BarOffset in the hold: a length of 2 with BarOffset
            // 0.5 gives 4.
            int loopCount = (int)(Beat.length / BarOffset);
            Debug.Log(loopCount);
            Debug.Log(Beat.length);
            for (int i = 1; i <= loopCount; i++)
            {
                var plank = Instantiate(SpritePrefab, _pivot);
                plank.transform.localPosition += new Vector3(BarOffset * OffsetMultiplier * i, 0, 0);
                var sprites = plank.GetComponentsInChildren<SpriteRenderer>();
                for (int j = 0; j < sprites.Length; j++)
                {
                    // Negative orders draw later planks behind earlier ones: plank 1's sprites get
                    // -2 and -3, and plank 2's get -4 and -5.
                    sprites[j].sortingOrder = (i * 2 + j) * -1;
                }
                _planks.Add(plank);
            }
        }
    }

    void Update()
    {
    }

    private void FixedUpdate()
    {
        transform.position = Vector3.MoveTowards(transform.position, Destination.position, Speed * MicrogameController.deltaTime);
    }

    public void HitPlank()
    {
        Debug.Log("Hit Single Plank");
        // A hold beat starts the breaking chain only once; a single beat breaks just the front
        // plank.
        if (Beat.hold && !_breakingPlanks)
        {
            StartCoroutine(BreakMultiplePlanks());
            return;
        }

        if (!Beat.hold)
        {
            BreakPlank();
        }
    }

    public void HitBarPlank()
    {
        Debug.Log("Hit bar");
        if (!_breakingPlanks)
            StartCoroutine(BreakMultiplePlanks());
    }

    public void OnHoldMistake()
    {
        Debug.Log("Hold Mistake");
    }

    private void BreakPlank()
    {
        SoundManagerScript.Instance.PlaySoundSimple("chop");
        _planks[0].GetComponent<PlankBreak>().BreakPlank();
        _planks.RemoveAt(0);
    }

    private IEnumerator BreakMultiplePlanks()
    {
        // This flag is never cleared, so a plank runs the chain at most once; planks break front
        // first.
        _breakingPlanks = true;
        while (_planks.Count > 0)
        {
            Debug.Log("Breaking planks");
            _planks[0].GetComponent<PlankBreak>().BreakPlank();
            _planks.RemoveAt(0);
            SoundManagerScript.Instance.PlaySoundSimple("chop");
            yield return new WaitForSeconds(BarOffset);
        }
    }
}
