using UnityEngine;

/// <summary>
/// NumberPrfb is assigned in the inspector, but this class has no code that uses it.
/// </summary>
public class Odometer : MonoBehaviour
{
    public GameObject NumberPrfb;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
