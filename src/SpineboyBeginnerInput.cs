/*
 * Reads Unity input each frame and passes it to the model: the raw horizontal axis always, shoot
 * while attack is held, and jump only on the frame of the press.
 */
using UnityEngine;

public class SpineboyBeginnerInput : MonoBehaviour {
	public SpineboyBeginnerModel model;

	public string horizontalAxis = "Horizontal";
	public string attackButton = "Fire1";
	public string jumpButton = "Jump";

	void OnValidate () {
		if (model == null) model = GetComponent<SpineboyBeginnerModel>();
	}

	void Update () {
		if (model == null) return;

		float horizontal = Input.GetAxisRaw(horizontalAxis);
		model.TryMove(horizontal);

		if (Input.GetButton(attackButton))
			model.TryShoot();

		if (Input.GetButtonDown(jumpButton))
			model.TryJump();
	}
}
