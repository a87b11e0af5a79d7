/*
 * Turns pointer drags into camera control: a drag first settles on one axis, then horizontal
 * motion changes the main camera's orthographic zoom and vertical motion orbits the camera around
 * the world origin. OnBeginDrag records the start zoom, pointer position and camera transform that
 * OnDrag measures against. Every drag frame refreshes a text readout of zoom and angle, which is
 * shown only while this component is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CameraController : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public Text cameraText;
    public GameObject dragIndicator;
    Vector2 startPosition = Vector2.zero;
    float startZoom;
    Transform startTransform;
    bool movingHorizontally;
    bool movingVertically;

    void OnEnable()
    {
        cameraText.gameObject.SetActive(true);
        UpdateText();
    }

    void OnDisable()
    {
        cameraText.gameObject.SetActive(false);
    }

    void UpdateText()
    {
        if (cameraText.isActiveAndEnabled)
        {
            // The angle between world up and the camera's position vector gives its tilt as seen
            // from the origin.
            float angle = Vector3.Angle(Vector3.up, Camera.main.transform.position);
            cameraText.text = "Zoom: " + Camera.main.orthographicSize + "\nAngle: " + angle;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        startZoom = Camera.main.orthographicSize;
        startTransform = Camera.main.transform;
        startPosition = eventData.position;
        dragIndicator.transform.position = startPosition;
        dragIndicator.SetActive(true);
        movingHorizontally = false;
        movingVertically = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 distMoved = eventData.position - startPosition;
        // The axis locks on the first event where the pointer is more than 100 pixels from the
        // drag start, with horizontal winning if both pass, and stays locked until the next
        // OnBeginDrag.
        if(!movingHorizontally && !movingVertically)
        {
            if (Mathf.Abs(distMoved.x) > 100)
            {
                movingHorizontally = true;
            }
            if ((!movingHorizontally) && (Mathf.Abs(distMoved.y) > 100))
            {
                movingVertically = true;
            }
        }
        
        if(movingHorizontally)
        {
            // Zoom follows total horizontal distance, not per-event motion: dragging 250 pixels
            // right from size 5 gives 5 + 2.5 = 7.5.
            Camera.main.orthographicSize = startZoom + distMoved.x * 0.01f;
        }
        if (movingVertically)
        {
            Transform tf = startTransform;
            // Rotation uses this event's vertical delta, so each event adds delta.y × 0.1 degrees
            // about the world Z axis through the origin.
            tf.RotateAround(Vector3.zero, Vector3.forward, eventData.delta.y * 0.1f);
            Camera.main.transform.rotation = tf.rotation;
            Camera.main.transform.position = tf.position;
        }

        UpdateText();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragIndicator.SetActive(false);
    }
}
