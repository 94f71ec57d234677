using UnityEngine;

/// <summary>
/// State model of the Spineboy character. SpineboyBeginnerInput calls the Try* methods; views
/// read the state: facing, running or idle, jumping, shooting.
/// </summary>
public class SpineboyBeginnerModel : MonoBehaviour {
    public enum BodyState { Idle, Running, Jumping }

    public BodyState state = BodyState.Idle;
    public bool facingLeft;
    public float currentSpeed;      // last axis value given to TryMove
    public bool isShooting;         // true from a shot until shootInterval has passed
    public float shootInterval = 0.12f;
    public float jumpDuration = 1.2f;

    float lastShootTime = float.NegativeInfinity;
    float jumpEndTime;

    public void TryMove(float speed) {
        currentSpeed = speed;
        if (speed != 0f) facingLeft = speed < 0f;
        // A jump keeps its state until it ends; Update then picks Running or Idle.
        if (state != BodyState.Jumping) state = speed == 0f ? BodyState.Idle : BodyState.Running;
    }

    public void TryShoot() {
        float now = Time.time;
        if (now - lastShootTime < shootInterval) return;   // still cooling down
        lastShootTime = now;
        isShooting = true;
    }

    public void TryJump() {
        if (state == BodyState.Jumping) return;   // no jump while in the air
        state = BodyState.Jumping;
        jumpEndTime = Time.time + jumpDuration;
    }

    void Update() {
        float now = Time.time;
        if (isShooting && now - lastShootTime > shootInterval) isShooting = false;
        if (state == BodyState.Jumping && now >= jumpEndTime) {
            state = currentSpeed == 0f ? BodyState.Idle : BodyState.Running;
        }
    }
}
