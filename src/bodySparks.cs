/*
 * Both Unity callbacks are empty, so the component does nothing.
 */
using UnityEngine;

public class bodySparks : MonoBehaviour
{
    void Start()
    {
    }

    void Update ()
    {
    }
}
