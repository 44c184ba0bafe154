/*
 * Moves the object along its local x axis at speedMove units per second.
 */
using UnityEngine;

public class NagaMove : MonoBehaviour
{
    [SerializeField]
    float speedMove = 0f ;

    void Update()
    {
        transform.Translate(new Vector3(speedMove, 0, 0) * Time.deltaTime);
    }
}
