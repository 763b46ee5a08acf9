/*
 * Component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class LoadCore : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
