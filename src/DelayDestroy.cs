using UnityEngine;

public class DelayDestroy : MonoBehaviour {
    public float delayTime = 2f;
    // Use this for initialization
    void Start()
    {
        // The delay counts from Start, the first enabled frame, not from creation; later changes
        // to delayTime have no effect.
        Destroy(gameObject , delayTime);
    }
}
