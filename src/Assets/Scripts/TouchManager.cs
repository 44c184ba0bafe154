/*
 * Sends OnFirstTouch to this object's components when touch 0 lands on the given collider, judged
 * by whichever single collider Physics2D.OverlapPoint reports there.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour {

    public void TouchInput(Collider2D collider) {
        if (Input.touchCount > 0 && collider == Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position))) {
            SendMessage("OnFirstTouch");
        }
    }
}
