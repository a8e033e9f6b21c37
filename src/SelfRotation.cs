/*
 * Two spinners around the z axis. SelfRotation1 turns smoothly at Speed degrees per second.
 * SelfRotation2 turns by angle in one step each time more than Interval seconds have passed.
 */
using UnityEngine;


public class SelfRotation1 : MonoBehaviour
{
    public int Speed = 0;

    // Update is called once per frame
    void Update()
    {
        gameObject.transform.Rotate(Vector3.forward, Speed * Time.deltaTime);
    }
}


public class SelfRotation2 : MonoBehaviour
{
    private float mTime;
    public float angle=0;
    public float Interval = 0;

    // Update is called once per frame
    void Update()
    {
        if (Time.time - mTime > Interval)
        {
            mTime = Time.time;
            gameObject.transform.Rotate(Vector3.forward, angle);
        }
    }
}
