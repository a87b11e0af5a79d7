/*
 * Turns on every non-null GameObject in a serialized list during Awake, with a flag that limits
 * the work to the first Awake call on this component.
 */
using UnityEngine;

public class EnableOnAwake : MonoBehaviour
{
    [SerializeField]
    private System.Collections.Generic.List<GameObject> activateObjects = new System.Collections.Generic.List<GameObject>();
    private bool first = true;
    
    void Awake()
    {
        if(!first)
        {
            return;
        }
        first = false;

        foreach (GameObject go in activateObjects)
        {
            // Empty or destroyed list slots compare equal to null and are skipped.
            if (go == null)
            {
                continue;
            }

            go.SetActive(true);
        }
    }
}
