/*
 * Mouse dragging through 3D physics raycasts. A press picks whatever collider the camera ray hits
 * and records its offset from the pointer. Holding moves the pick only if it is tagged
 * TouchController. Release clears the static draggingMode, which PlayerControl logs.
 */
using UnityEngine;

public class Drag : MonoBehaviour {
    public GameObject gameObjectToDrag;
    public Vector3 GOCenter;
    public Vector3 touchPosition;
    public Vector3 offset;
    public Vector3 newGOCenter;
    public static bool draggingMode = false;

    private RaycastHit hit;
    private bool flagDrag;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // Any hit collider becomes the pick and sets draggingMode, but the move step then
                // ignores objects that are not tagged TouchController.
                if (Physics.Raycast(ray, out hit))
                {
                    gameObjectToDrag = hit.collider.gameObject;
                    GOCenter = gameObjectToDrag.transform.position;
                    touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    // The offset stops the centre snapping to the pointer. Grabbing 0.5 to the
                    // right of centre keeps that 0.5 gap for the whole drag.
                    offset = touchPosition - GOCenter;
                    draggingMode = true;
                    Debug.Log("GetMouseButtonDown" + draggingMode);
                }
        }
            if (Input.GetMouseButton(0) && gameObjectToDrag != null && gameObjectToDrag.tag == "TouchController" && draggingMode)
            {
                touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                newGOCenter = touchPosition - offset;
                // The z captured at press time is reused, so the object stays on its original
                // depth plane.
                gameObjectToDrag.transform.position = new Vector3(newGOCenter.x, newGOCenter.y, GOCenter.z);
            }
        if (Input.GetMouseButtonUp(0))
        {
            draggingMode = false;
        }
    }
}
