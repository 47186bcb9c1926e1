/*
 * Exposes the player, followers and skeleton rigs through a static Instance set in Awake; the last
 * object to awaken wins.
 */
using UnityEngine;

public class PlayerGroupScript : MonoBehaviour
{
    public static PlayerGroupScript Instance;

    public FollowerScript[] Followers;
    public PlayerScript Player;
    public SkelebroRigScript[] Rigs;

    private void Awake()
    {
        Instance = this;
    }
}
