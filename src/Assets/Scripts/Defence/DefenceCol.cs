/*
 * Trigger that destroys any collider tagged enemy, spawns the effng resource where it was, and
 * takes dame from the player's static heart.
 */
using UnityEngine;

public class DefenceCol : MonoBehaviour {

  public float dame;

  void OnTriggerEnter2D(Collider2D target) {
    if (target.tag == "enemy") {
      Destroy(target.gameObject);
      Instantiate(Resources.Load("effng"), target.transform.position, Quaternion.identity);
      PlayerControl.heart -= dame;
    }
  }
}
