/*
 * Marks an arrival point for a scene warp. In Awake, if the static last-warp message matches this
 * point's message, it places the player group here and can walk the player to a target. It can
 * also set a custom transition mask and snap the follow camera, then invokes _onWarp.
 */
using MyBox;
using UnityEngine;
using UnityEngine.Events;

public class WarpScript : MonoBehaviour
{
    [SerializeField] private string _warpMessage;

    [SerializeField] private GameObject _playerGroup;
    [SerializeField] private Transform _playerTarget;
    [SerializeField, ConditionalField(nameof(_playerTarget), false)] private UnityEvent _onPlayerReachedTarget;

    [SerializeField] private Texture2D _customTransitionTexture;

    [SerializeField] private FollowPlayerCamScript _playerCam;

    [SerializeField] private UnityEvent _onWarp;

    private void Awake()
    {
        if (MainCameraScript.LastWarpMessage == _warpMessage)
        {
            // Resetting the shared message lets only one matching point handle the arrival.
            MainCameraScript.LastWarpMessage = "-1";
            if (_playerGroup)
            {
                _playerGroup.gameObject.SetActive(true);
                _playerGroup.transform.position = transform.position;
                if (_playerTarget)
                {
                    _playerGroup.GetComponentInChildren<PlayerScript>().MoveToPosition(_playerTarget.position, true, () =>
                    {
                        if (_playerCam)
                        {
                            // Tracking is switched off below while the player walks to the target,
                            // and turned back on here on arrival.
                            _playerCam.Tracking = true;
                        }

                        _onPlayerReachedTarget.Invoke();
                    });
                }
            }

            if (_customTransitionTexture)
            {
                MainCameraScript.Instance.Camera.GetComponent<ScreenTransitionImageEffect>().maskTexture = _customTransitionTexture;
            }

            if (_playerCam && _playerCam.gameObject.activeInHierarchy && _playerCam.enabled)
            {
                if (_playerTarget)
                {
                    _playerCam.Tracking = false;
                }
                // Snaps to the walk target when one is set, so the camera already frames where the
                // player will end up.
                _playerCam.SetPositionWithLimits(_playerTarget ? _playerTarget.position : transform.position);
            }

            _onWarp.Invoke();
        }
    }
}
