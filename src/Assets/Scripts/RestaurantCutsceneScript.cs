/*
 * Runs a coin cutscene. Coins are spawned or reused at _coinPos every _coinDelay seconds until the
 * sack reaches _maxSackScale. Each coin's appear animation calls GrowSack when it finishes, which
 * nudges the sack's scale and shows the money stacks at full size. After that, dialogue plays, a
 * transition and sound run, and nextScene loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestaurantCutsceneScript : MonoBehaviour
{
    [SerializeField] string nextScene;
    [SerializeField] float _scaleIncreasePerCoin;
    [SerializeField] float _coinDelay;
    [SerializeField] float _maxSackScale;
    [SerializeField] DialogueChunkCollection _dialogue;
    [SerializeField] bool _disableSackOnComplete;

    [Header("References")]
    [SerializeField] Transform _sackPivot; 
    [SerializeField] Squishy3D _sackSquish;
    [SerializeField] GameObject _moneyStacks;
    [SerializeField] SoundManagerScript _snd;
    [SerializeField] GameObject _coinPrefab;
    [SerializeField] Transform _coinPos;
    [SerializeField] CameraTarget _dialogueTarget;

    /// <summary>
    /// Pool of spawned coins; an inactive one is reused before a new one is instantiated, and each
    /// new coin gets the GrowSack listener only once.
    /// </summary>
    List<GameObject> _coins = new List<GameObject>();

    void Start()
    {
        StartCoroutine(CutsceneCor());
    }

    IEnumerator CutsceneCor()
    {
        _sackPivot.localScale = Vector3.one * 0.5f;
        yield return new WaitForSeconds(1);
        // Ends once GrowSack's MoveTowards lands on the target scale; the step is a distance in
        // scale space, so from 0.5 to 1 (distance about 0.866) with a 0.1 step takes 9 coins.
        while (_sackPivot.localScale != Vector3.one * _maxSackScale)
        {
            var freeCoin = _coins.FirstOrDefault(x => !x.activeSelf);
            if (!freeCoin)
            {
                freeCoin = Instantiate(_coinPrefab, transform, true);
                freeCoin.GetComponent<UIAnimateAppearScript>()._onFinishEvent.AddListener(GrowSack);
                _coins.Add(freeCoin);
            }
            // A randomized pitch per coin keeps repeated coin sounds from sounding identical.
            freeCoin.GetComponentInChildren<AudioSource>().pitch = Random.Range(0.85f, 1.15f);
            freeCoin.transform.position = _coinPos.position;
            freeCoin.SetActive(true);
            yield return new WaitForSeconds(_coinDelay);
            _snd.PlaySoundSimple("sack");
        }
        _snd.PlaySoundSimple("done");
        yield return new WaitForSeconds(2);
        MainCameraScript.Instance.MoveToTarget(_dialogueTarget, 0, 0);
        yield return new WaitForSeconds(0.3f);
        yield return DialogueScript.Instance.DoDialogueCollection(_dialogue);
        yield return MainCameraScript.Instance.DoTransition(6);
        yield return _snd.PlaySound("construction");
        SceneManager.LoadScene(nextScene);
    }
    
    public void GrowSack()
    {
        _sackSquish.Squish();
        // Moves all three axes together by at most _scaleIncreasePerCoin and never overshoots the
        // maximum.
        _sackPivot.localScale = Vector3.MoveTowards(_sackPivot.localScale, Vector3.one * _maxSackScale, _scaleIncreasePerCoin);
        
        if (_sackPivot.localScale == Vector3.one * _maxSackScale)
        {
            _moneyStacks.SetActive(true);
            if (_disableSackOnComplete)
            {
                _sackPivot.gameObject.SetActive(false);
            } 
        }
    }   
}
