using UnityEngine;

/// <summary>
/// This component only has empty lifecycle methods.
/// </summary>
public class NumberTile : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
