/*
 * Keeps this object alive across scene loads, starting from its Start.
 */
using UnityEngine;

public class DontDestroyObj : MonoBehaviour {

	// Use this for initialization
	void Start () {

        DontDestroyOnLoad(this);
	}
	
}
