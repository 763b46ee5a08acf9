/*
 * Score text that rises, scales and fades along three curves over m_duration seconds while facing
 * the game camera, then destroys itself. Init records the start position and sets the text. It
 * then poses the popup at once rather than waiting a frame.
 */
using UnityEngine;

using TMPro;

public class ScorePopup : MonoBehaviour {

	public TextMeshPro m_text;

	public float m_duration;
	public AnimationCurve m_alphaOverTime;
	public AnimationCurve m_heightOverTime;
	public AnimationCurve m_scaleOverTime;

	private Vector3 m_initialPos;
	private float m_timer;

	public void Init(int score) {
		m_initialPos = this.transform.position;
		m_text.text = score.ToString ();
		// This direct call already adds one frame's deltaTime to the timer.
		LateUpdate ();
	}

	private void LateUpdate() {
		m_timer += Time.deltaTime;
		// t is the normalized age: halfway through the duration it is 0.5.
		float t = m_timer / m_duration;
		if (t >= 1f) {
			GameObject.Destroy (gameObject);
		} else {
			m_text.alpha = m_alphaOverTime.Evaluate (t);
			float height = m_heightOverTime.Evaluate (t);
			float scale = m_scaleOverTime.Evaluate (t);

			Vector3 newScale = new Vector3 (scale, scale, scale);
			Vector3 newPos = m_initialPos;
			newPos.y += height;

			GameObject mainCam = GameManager.Instance.m_GameCamera.gameObject;

			transform.position = newPos;
			transform.localScale = newScale;
			// Billboards by matching the camera's forward and up, so the text faces the view plane
			// rather than the camera position.
			transform.LookAt (this.transform.position + (mainCam.transform.rotation * Vector3.forward), mainCam.transform.rotation * Vector3.up);
		}
	}
}
