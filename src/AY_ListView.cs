/*
 * Component whose Start and Update hooks are empty, so it does nothing at runtime.
 */
using UnityEngine;

public class AY_ListView : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
