/*
 * Destroys its GameObject once m_Time seconds have counted down.
 */
using UnityEngine;

public class DestroyAfterNSecs: MonoBehaviour {

    public float m_Time = 3;

    private void Update() {
        m_Time -= Time.deltaTime;
        if (m_Time <= 0) {
            Destroy(gameObject);
        }
    }
}
