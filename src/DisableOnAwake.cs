/*
 * Deactivates its own GameObject as soon as this component wakes.
 */
using UnityEngine;

public class DisableOnAwake : MonoBehaviour {

    private void Awake() {
        gameObject.SetActive(false);
    }
}
