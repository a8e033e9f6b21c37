// Stand-in for NGUI's SpringPosition: while enabled, moves its transform's localPosition toward `target` each frame, stopping there.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
    /// <summary>How fast the remaining distance shrinks (per second, exponentially).</summary>
    private const float Strength = 10f;

    public Vector3 target = Vector3.zero;

    protected void Update()
    {
        Vector3 position = transform.localPosition;
        position = Vector3.Lerp(position, target, 1f - Mathf.Exp(-Strength * Time.deltaTime));
        if ((target - position).sqrMagnitude < 0.01f)
        {
            position = target;
            enabled = false;
        }
        transform.localPosition = position;
    }
}
