/*
 * Deactivates its own GameObject during Start.
 */
using UnityEngine;

public class DisableOnStart : MonoBehaviour 
{
    void Start()
    {
        gameObject.SetActive(false);
    }
}
