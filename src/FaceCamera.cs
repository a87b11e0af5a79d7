/*
 * Once at Start, turns the object toward the main camera and, if enabled, moves it that distance
 * along the line to the camera.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    public bool MoveCloserToCamera = false;
    public float CloserToCameraDistance = 10.0f;

    void Start()
    {
        transform.LookAt(Camera.main.transform.position);

        if (MoveCloserToCamera)
        {
            Vector3 dir = (Camera.main.transform.position - transform.position).normalized;

            transform.position += dir * CloserToCameraDistance;
        }
    }
}
