using UnityEngine;

public class SetResolution : MonoBehaviour {
	public int width = 480;
	public int height = 800;
	// Use this for initialization
	void Start () {
		// Removes only this component on its first frame; the game object stays.
		Destroy (this);
	}
}
