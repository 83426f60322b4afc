/*
 * Drag-driven spinner: each drag event measures the signed angle swept around the spinner's
 * position since the last pointer position and adds it to a rotation speed. Update turns the
 * spinner by that speed and slowly decays it.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class FigetSpinner : MonoBehaviour
{
    bool isStartDrag = false;
    Vector3 startPoint;
    float velocity = 0;
    float rotateVelocity = 0;


    public GameObject spinner;
    Vector3 screenPos;



    // Use this for initialization
    void Start ()
    {
        // The pivot is cached once, so angles are always measured around this starting point.
        screenPos = spinner.transform.position;
    }

    public void OnPointerDown ()
    {
        startPoint = Input.mousePosition;
        isStartDrag = true;
    }

    public void OnPointerUp ()
    {
        isStartDrag = false;
    }

    public void OnDrag ()
    {
        if (isStartDrag) {
            Vector3 dir1 = Input.mousePosition - screenPos;
            Vector3 dir2 = startPoint - screenPos;


            // Vector3.Angle is unsigned, so the z of the cross product supplies direction:
            // positive for counterclockwise, negative for clockwise.
            int sign = Vector3.Cross (dir2, dir1).z < 0 ? -1 : 1;
            velocity = sign * Mathf.Abs (Vector3.Angle (dir2, dir1));


            // Moving the start point makes each event add only the angle since the previous one.
            startPoint = Input.mousePosition;
            rotateVelocity += velocity;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        spinner.transform.Rotate (0, 0, rotateVelocity * Time.deltaTime);
        // Speed drops by one unit per second, so a speed of 90 takes 90 seconds to stop.
        rotateVelocity = Mathf.MoveTowards(rotateVelocity, 0, Time.deltaTime);
    }


}
