using UnityEngine;


public class DragScript : MonoBehaviour
{
    // The delta between the origins of the 2D Collider ( GameObject's Origin ) and the Touch Position on the Y Axis
    float deltaY;
    // The delta between the origins of the 2D Collider ( GameObject's Origin ) and the Touch Position on the X Axis
    float deltaX;

    // The Rigidbody2D component attached to the GameObject that needs to be dragged
    Rigidbody2D rb;

    // If true, will allow the object to be dragged around
    bool moveAllowed;

    // Use this for initialization
    void Start()
    {
        // Get the non-optional components attached to the object
        rb = GetComponent<Rigidbody2D>();

        // Modify the bounce of the object, so that it doesn't bounce around wildly
        PhysicsMaterial2D pm = new PhysicsMaterial2D();
        // These values are repeated on TouchPhase.Ended. Both places must change together to keep
        // the resting feel the same.
        pm.bounciness = .75f;
        pm.friction = .4f;
        GetComponent<CircleCollider2D>().sharedMaterial = pm;
    }

    // Update is called once per frame
    void Update()
    {
        // Check if there are any touches
        if (Input.touchCount > 0)
        {
            // We are using the first touch
            Touch firstTouch = Input.GetTouch(0);

            // Get the position of the touch in worldspace
            Vector2 touchPosition = Camera.main.ScreenToWorldPoint(firstTouch.position);

            // Decide on what to do with the touch, based on the TouchPhase
            switch (firstTouch.phase)
            {
                // Only the first touch counts, and a drag can only begin on the frame that touch
                // starts.
                case TouchPhase.Began:

                    // If the touch position intersects the 2D BoxCollider than we're going to allow the object to be dragged around
                    // In this implementation, we are using the Collider2D's origin; You can replace "col.OverlapPoint" with the logic pertaining your game
                    if (GetComponent<Collider2D>() == Physics2D.OverlapPoint(touchPosition))
                    {
                        // Calculate the delta positions
                        deltaX = touchPosition.x - transform.position.x;
                        // The delta keeps the object's offset from the finger, so it does not snap
                        // its origin to the touch point.
                        deltaY = touchPosition.y - transform.position.y;

                        // Allow the object to be moved around
                        // This is in case we are checking for different kinds of objects. Here we are only checking for one object. 
                        // However, you could replace it with the logic pertaining to your game
                        moveAllowed = true;

                        // While we drag the GameObject around, we want to freeze any rotation it might be effected by
                        // Here we can also limit the Axes we want to have the object rotate along
                        rb.freezeRotation = true;

                        // Freeze the object's movement
                        rb.velocity = new Vector2(0, 0);
                        // With gravity at zero and velocity cleared, MovePosition is the only
                        // thing moving the body during the drag.
                        rb.gravityScale = 0f;

                        // Disable other physics elements, such as friction and bounciness, while the object is being dragged around
                        GetComponent<CircleCollider2D>().sharedMaterial = null;
                    }

                    break;


                case TouchPhase.Moved:

                    // If the touch position intersects the 2D BoxCollider than we're going to allow the object to be dragged around
                    // In this implementation, we are using the Collider2D's origin; You can replace "col.OverlapPoint" with the logic pertaining your game
                    if (GetComponent<Collider2D>() == Physics2D.OverlapPoint(touchPosition) && moveAllowed)
                    {
                        // Move the object on the screen where we drag our finger
                        rb.MovePosition(new Vector2(touchPosition.x - deltaX, touchPosition.y - deltaY));
                    }

                    break;


                case TouchPhase.Ended:

                    // Stop allowing the object to be draggeda around
                    moveAllowed = false;

                    // Un-freeze
                    rb.freezeRotation = false;
                    // Gravity stays at zero after release, so the body keeps whatever motion
                    // physics gives it and does not fall.
                    rb.gravityScale = 0f;

                    // Reapply the physics attributes
                    PhysicsMaterial2D pm = new PhysicsMaterial2D();
                    pm.bounciness = .75f;
                    pm.friction = .4f;
                    // A fresh material is built on each release, because it was set to null when
                    // the drag began.
                    GetComponent<CircleCollider2D>().sharedMaterial = pm;

                    break;
            }
        }
    }
}
