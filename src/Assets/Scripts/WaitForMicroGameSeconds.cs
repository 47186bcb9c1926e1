/*
 * Coroutine wait that counts down seconds on MicrogameController.deltaTime, spending one delta per
 * poll.
 */
using UnityEngine;

public class WaitForMicroGameSeconds : CustomYieldInstruction {
    private float timer;

    public override bool keepWaiting => ((timer -= MicrogameController.deltaTime) > 0);

    public WaitForMicroGameSeconds(float seconds) {
        timer = seconds;
    }
}
