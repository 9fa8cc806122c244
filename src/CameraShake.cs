/*
 * Moves this transform out to a target offset from its starting local position and back again,
 * keeping it aimed at a fixed point 16 units ahead. The three Shake methods set the target to
 * startPosition plus the offset, set the speed and restart the outward leg. Update then steps
 * toward the target. Once it is within 0.001, Update cuts the speed by 20% and steps back to
 * startPosition, where it snaps into place and stops. Start records the start position and the
 * focus point, and turns shaking off when GlobalVariables says highway shake is off.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public Vector3 ShakeDirection = new Vector3(0.02f, 0f, 0f);

    private Transform myTransform;

    private Coroutine co;

    private Vector3 startPosition;

    private Vector3 target;

    private Vector3 focus;

    private bool shaking;

    private bool backToStart;

    private bool shakeDisabled;

    private WaitForSeconds step = new WaitForSeconds(0.016f);

    private float speed = 12.5f;

    public void ShakeAlongDirection(Vector3 offset, float shakeSpeed = 0.25f)
    {
        if (shakeDisabled)
        {
            return;
        }

        target = ComputeTargetPoint(offset);
        shaking = true;
        speed = shakeSpeed;
        // A call during the return leg restarts the outward leg from wherever the transform
        // currently is.
        if (backToStart)
        {
            backToStart = false;
        }
    }

    private float StepTowards(Vector3 s, Vector3 t)
    {
        myTransform.localPosition = Vector3.MoveTowards(s, t, speed * Time.deltaTime);
        myTransform.LookAt(focus);
        // Returns the gap measured before the move, so arrival is detected on the frame after the
        // transform reaches the point.
        return Vector3.Distance(s, t);
    }

    private void Update()
    {
        if (shaking)
        {
            if (!backToStart)
            {
                if (StepTowards(myTransform.localPosition, target) < 0.001f)
                {
                    // The return leg runs at 80% of the outward speed; for example, 0.25 becomes
                    // 0.2.
                    speed *= 0.8f;
                    backToStart = true;
                    return;
                }
            }
            else if (StepTowards(myTransform.localPosition, startPosition) < 0.001f)
            {
                // Snaps to the exact start so small offsets do not build up across shakes.
                myTransform.localPosition = startPosition;
                shaking = false;
                backToStart = false;
            }
        }
    }

    public void ShakeTowards(Vector3 offset, float shakeSpeed = 0.25f)
    {
        if (shakeDisabled)
        {
            return;
        }

        target = OffsetFromOrigin(offset);
        shaking = true;
        speed = shakeSpeed;
        if (backToStart)
        {
            backToStart = false;
        }
    }

    public void ShakeBy(Vector3 offset, float shakeSpeed = 0.25f)
    {
        if (shakeDisabled)
        {
            return;
        }

        target = OffsetFromOrigin(offset);
        shaking = true;
        speed = shakeSpeed;
        if (backToStart)
        {
            backToStart = false;
        }
    }

    public Vector3 ComputeTargetPoint(Vector3 amount)
    {
        return startPosition + amount;
    }

    public Vector3 OffsetFromOrigin(Vector3 amount)
    {
        return startPosition + amount;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawLine(gameObject.transform.position, gameObject.transform.position + gameObject.transform.forward * 16f);
    }

    private void Start()
    {
        myTransform = transform;
        startPosition = myTransform.localPosition;
        shakeDisabled = !GlobalVariables.Instance.HighwayShake;
        // Computed once in world space, so the camera keeps looking at the same point while it
        // moves.
        focus = gameObject.transform.position + gameObject.transform.forward * 16f;
    }
}
