/*
 * Single-finger touch dragging of objects tagged TouchController, gated by the static canMove that
 * PlayerControl clears during the kame skill and sets again later. A touch that begins raycasts in
 * 3D and records depth and offset, moves reposition the object, and end or cancel stops the drag.
 */
using UnityEngine;

public class DraggingScript : MonoBehaviour {

    float dist;
    bool dragging;
    Vector3 offset;
    Transform toDrag;

    public static bool canMove;

    // Use this for initialization
    void Start () {
        // Start sets the static flag again, so a new scene begins with dragging allowed even if an
        // earlier kame left it false.
        canMove = true;
    }
	void Update () {
        // Any touch count other than exactly one cancels the drag, so putting down a second finger
        // drops the object.
        if (Input.touchCount != 1)
        {
            dragging = false;
            return;
        }

        Vector3 v3;

        Touch touch = Input.touches[0];
        Vector3 pos = touch.position;

        if (touch.phase == TouchPhase.Began && canMove)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(pos);
            if (Physics.Raycast(ray, out hit) && hit.collider.tag== "TouchController")
            {
                Debug.Log("Here");
                toDrag = hit.transform;
                // The depth from the camera to the object becomes the z for screen-to-world
                // conversion, so the object keeps that distance while dragged.
                dist = hit.transform.position.z - Camera.main.transform.position.z;
                v3 = new Vector3(pos.x, pos.y, dist);  
                v3 = Camera.main.ScreenToWorldPoint(v3); 
                offset = toDrag.position - v3;
                dragging = true;
            }
        }

        if (dragging && touch.phase == TouchPhase.Moved && canMove)
        {
            v3 = new Vector3(Input.mousePosition.x, Input.mousePosition.y, dist);
            v3 = Camera.main.ScreenToWorldPoint(v3); 
            toDrag.position = v3 + offset;
        }

        // Canceled is handled like Ended, so a touch interrupted by the system also releases the
        // object.
        if(dragging && (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
        {
            dragging = false;
        }
    }

}
