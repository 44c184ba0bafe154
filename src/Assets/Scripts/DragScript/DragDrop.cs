/*
 * Drags the preassigned target with the mouse when it is tagged TouchController, and quits the
 * application when Escape is released. Each frame checks press, then release, then move, so a
 * release clears mouseState before the move step can run on that frame.
 */
using UnityEngine;

public class DragDrop : MonoBehaviour
{
    private bool mouseState;
    public GameObject target;
    private Vector3 screenSpace;
    private Vector3 offset;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log("ButtonDown");
            if (target != null && target.tag == "TouchController")
            {
                mouseState = true;
                // The target's screen-space z becomes the depth for every later pointer
                // conversion, so the target stays at its original distance from the camera.
                screenSpace = Camera.main.WorldToScreenPoint(target.transform.position);
                // The gap between the target and the world point under the pointer is added back
                // on every move, so the grab point stays under the finger.
                offset = target.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z));
            }
            Debug.Log("Opo iki " + mouseState);
        }
        if (Input.GetMouseButtonUp(0))
        {
            mouseState = false;
            Debug.Log("Saat false false");
        }

        if (mouseState && target != null)
        {
            var curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z);
            var curPosition = Camera.main.ScreenToWorldPoint(curScreenSpace) + offset;
            target.transform.position = curPosition;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Casts a 2D ray from the pointer's camera ray and returns the hit collider's object, or null
    /// when nothing is hit.
    /// </summary>
    GameObject GetClickedObject(out RaycastHit2D hit) {
        GameObject target = null;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        hit = Physics2D.Raycast(ray.origin, ray.direction * 10);

        if (hit) {
            target = hit.collider.gameObject;
        }

        return target;
    }
}
