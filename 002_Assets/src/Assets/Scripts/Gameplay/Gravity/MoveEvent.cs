/*
 * Base for events that ease an object toward a target position every frame.
 */
using UnityEngine;

public class MoveEvent {
    public M3BaseObject Obj;

    protected void Move(Vector3 position, float speed = 10f) {
        Obj.transform.position = Vector3.Lerp(Obj.transform.position, position, Time.deltaTime * speed);
    }
}
