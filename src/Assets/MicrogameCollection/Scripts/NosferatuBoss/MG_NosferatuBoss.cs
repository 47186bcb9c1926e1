/*
 * Runs a card-sorting round: after a one-second delay it deals the sprites in the order Shuffle
 * returns, one at a time, from the top visible decoy pile. The player moves each card between the
 * stacks and drops it. A drop is accepted only when every card on the target stack shares the
 * first character of its sprite name and no other stack holds a card with that character. Each
 * drop clears _currentCard, and the loop waits for that before dealing again. The round is won
 * once every card has been placed; a wrong drop costs health instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_NosferatuBoss : MonoBehaviour
{
    [SerializeField] private Sprite[] _sprites;
    [SerializeField] private GameObject _cardPrefab;
    [SerializeField] private MG_NosferatuBoss_Stack[] _cardStacks;
    [SerializeField] private Transform[] _fakeStack;
    [SerializeField] private Transform _eyes;
    [SerializeField] private SoundManagerScript _snd;

    /// <summary>
    /// Holds the cards still to be dealt. Its count drives both the end of the loop and how many
    /// decoy piles stay visible.
    /// </summary>
    private Queue<Sprite> _spritesQueue = new Queue<Sprite>();
    private MG_NosferatuBoss_Card _currentCard;
    /// <summary>
    /// Horizontal axis from the previous frame, kept so a held stick moves the card only one stack
    /// per push.
    /// </summary>
    private float _prevAxis;
    Rewired.Player _player;

    private void Awake()
    {
        _player = Rewired.ReInput.players.GetPlayer(0);
    }

    private void Start()
    {
        StartCoroutine(GameCor());
    }

    private IEnumerator GameCor()
    {
        yield return new WaitForMicroGameSeconds(1f);
        _sprites.Shuffle().ForEach(x => _spritesQueue.Enqueue(x));
        while(_spritesQueue.Count > 0)
        {
            yield return new WaitForMicroGameSeconds(0.2f);
            // Takes the last active decoy pile as the top of the deck. The check below always
            // leaves at least one pile active while cards remain, so this search finds one.
            Transform stack = _fakeStack.Where(x => x.gameObject.activeSelf).Last();

            _currentCard = Instantiate(_cardPrefab, stack.position, Quaternion.identity, transform).GetComponent<MG_NosferatuBoss_Card>();
            _currentCard.EnableCard(_spritesQueue.Dequeue());
            _currentCard.SetHighlighted(true);
            _currentCard.Stack = _cardStacks.Last();
            _currentCard.SetSortingOrder(20);

            _snd.PlaySound("draw card");
            // Each draw nudges the pile 0.05 units toward its local origin, so the deck appears to
            // shift as it thins.
            stack.localPosition = Vector3.MoveTowards(stack.localPosition, Vector3.zero, 0.05f);
            if (_fakeStack.Where(x => x.gameObject.activeSelf).Count() > 1)
            {
                // Hides the top pile when the share of visible piles runs ahead of the share of
                // cards left. With 4 piles and 8 sprites: after the first draw 4/4=1 > 7/8 hides
                // one; after the second, 0.75 > 0.75 fails; after the third, 0.75 > 0.625 hides
                // another, and so on.
                if(_fakeStack.Where(x => x.gameObject.activeSelf).Count() / 4f > (float)_spritesQueue.Count / (float)_sprites.Length)
                {
                    stack.gameObject.SetActive(false);
                }
            }
            if(_spritesQueue.Count == 0)
            {
                _fakeStack.ForEach(x => x.gameObject.SetActive(false));
            }
            // Dealing resumes only after a successful drop clears _currentCard, and only while the
            // game is still running.
            yield return new WaitUntil(() => _currentCard == null && MicrogameController.Instance.IsGameBusy());
        }
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
    }

    private void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy()) return;

        if (_currentCard)
        {
            Vector2 axis = new Vector2((int)_player.GetAxisRaw("Move Horizontal"), (int)_player.GetAxisRaw("Move Vertical"));
            // Keeps only the stronger axis, so a diagonal push counts as either a sideways move or
            // a drop, never both.
            axis = Mathf.Abs(axis.x) > Mathf.Abs(axis.y) ? new Vector2(axis.x, 0) : new Vector2(0, axis.y);

            // Reacts only on the frame the stick leaves zero. The index is clamped, so pushing
            // past either end leaves the card on the edge stack.
            if (axis.x != 0 && _prevAxis == 0)
            {
                _currentCard.Stack = _cardStacks[Mathf.Clamp(Array.IndexOf(_cardStacks, _currentCard.Stack) + (int)axis.x, 0, _cardStacks.Length - 1)];
            }
            _prevAxis = axis.x;
            if (axis.y == -1 && _player.GetNegativeButtonDown("Move Vertical"))
            {
                // An empty stack passes this check, because Any on an empty list is false.
                if (_currentCard.Stack.Cards.Any(x => !x.Sprite.name.StartsWith(_currentCard.Sprite.name[0].ToString())))
                {
                    _currentCard.Stack.Cards.ForEach(x => x.Shake.Shake(0.05f, 12));
                    _currentCard.Shake.Shake();
                    MicrogameController.Instance.RemoveHealth();
                } else
                {
                    // Every card of a group must share one stack: dropping onto a new stack while
                    // the group already exists elsewhere is rejected, and the return skips the
                    // placement.
                    for (int i = 0; i < _cardStacks.Length; i++)
                    {
                        if (_cardStacks[i] != _currentCard.Stack && _cardStacks[i].Cards.Any(x => x.Sprite.name.StartsWith(_currentCard.Sprite.name[0].ToString())))
                        {
                            _currentCard.Shake.Shake();
                            _cardStacks[i].Cards.ForEach(x => x.Shake.Shake());
                            MicrogameController.Instance.RemoveHealth();
                            return;
                        } 
                    }
                    _currentCard.SetHighlighted(false);
                    _currentCard.Stack.Cards.Add(_currentCard);
                    _snd.PlaySound("card down");
                    // Sorting order equals the stack's new count, so each placed card draws above
                    // the ones under it.
                    _currentCard.SetSortingOrder(_currentCard.Stack.Cards.Count);
                    _currentCard.Stack.Cards.ForEach(x => x.Shake.Shake());
                    _currentCard = null;
                }
            } 
        }
    }

    private void FixedUpdate()
    {
        if (!MicrogameController.Instance.IsGameBusy()) return;

        // Moves the eyes up to 0.05 units in the direction of the held card, and back to centre
        // when no card is held, with smoothing.
        _eyes.localPosition = Vector3.Lerp(_eyes.localPosition, 
            _currentCard ? _eyes.InverseTransformDirection((_currentCard.transform.position - _eyes.transform.parent.position).normalized) * 0.05f : Vector3.zero, 10f * MicrogameController.deltaTime);
    }
}
