/*
 * Each frame passes its BoxCollider2D to the inherited TouchInput. OnFirstTouch snaps the object
 * to the first touch's world x and y while keeping its own z.
 */
using UnityEngine;

public class TouchDrag : TouchManager {

    void Start() {
		
	}
	
	void Update() {

        TouchInput(GetComponent<BoxCollider2D>());

    }

    void OnFirstTouch()
    {
        Vector3 movePosition = new Vector3(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position).x, Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position).y, transform.position.z);
        transform.position = movePosition;
        Debug.Log("Siyaap");
    }

}
