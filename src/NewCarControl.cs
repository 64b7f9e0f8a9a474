/*
 * Moves a car across the horizontal plane by setting its transform directly. Update accelerates
 * toward m_maxSpeed until Brake sets a nonzero value, then moves along a blend of the car's facing
 * and last frame's motion. Rotate smoothly turns the car, and GetVelocity reports the last move
 * direction times speed.
 */
using System;
using UnityEngine;

public class NewCarControl : MonoBehaviour {

	public float m_currentSpeed { get; private set; }

    [SerializeField]
    private float smoothTimeToReachAngle = 0.1f;

    [Tooltip("Dont put this value over 0.2, it could be issues with the movement of the car")]
    [SerializeField][Range(0f,0.5f)]
    private float m_handling = 0.1f;
    public float m_maxSpeed = 30f;
    [SerializeField]
    private float m_aceleration = 5f;
    [SerializeField]
    private float m_deceleration = 8f;

    private Vector3 m_speedDirection;
    private Vector3 m_carDirection;
    private Vector3 m_oldPosition;
    private float m_handBrake;

    private float m_currentAngleSpeed;

    #region SETUP

    private void Start()
    {
        m_speedDirection = transform.forward.normalized;
        m_oldPosition = Vector3.zero;
        m_currentSpeed = 0f;
    }
    #endregion

    #region UPDATE

    void Update ()
    {
        // Any nonzero handbrake value, whatever its size, switches from gaining m_aceleration to
        // losing m_deceleration per second.
        m_currentSpeed += m_handBrake == 0f ? m_aceleration * Time.deltaTime : -m_deceleration * Time.deltaTime;
        m_currentSpeed = Mathf.Clamp(m_currentSpeed, 0f, m_maxSpeed);

        Vector3 forward = transform.forward;
        Vector3 driftDir = transform.position - m_oldPosition;
        m_oldPosition = transform.position;
        // With m_handling 0.1 the direction is 10% last frame's drift plus 90% facing. On a frame
        // with no movement, driftDir.normalized is zero, so only the facing term remains.
        Vector3 finalDir = (driftDir.normalized * m_handling) + (forward.normalized * (1f - m_handling));

        Vector3 moveAmount = finalDir.normalized * m_currentSpeed * Time.deltaTime;
        moveAmount.y = 0f;
        m_speedDirection = moveAmount.normalized;
        transform.position += moveAmount;
    }

    public void Brake(float handbrake)
    {
        m_handBrake = handbrake;
    }

    public void Rotate(float x, float y)
    {
        // If the ray misses the y=0 plane, the target stays 0 and the car damps toward yaw 0.
        float currentAngle = 0f;
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(x, y, 0f));
        Plane plane = new Plane(Vector3.up, Vector3.zero);
        float dist = 0.0f;

        if (plane.Raycast(ray, out dist))
        {
            Vector3 pos = ray.GetPoint(dist);
            m_carDirection = transform.position - pos;
               
            // Atan2(x, z) gives a yaw in degrees from +z. Because m_carDirection points from the
            // hit point to the car, the car ends up facing away from that point.
            currentAngle = Mathf.Atan2(m_carDirection.x, m_carDirection.z) * Mathf.Rad2Deg;
        }

        float currentRotation = transform.eulerAngles.y;
        float finalAngle = Mathf.SmoothDampAngle(currentRotation, currentAngle, ref m_currentAngleSpeed, smoothTimeToReachAngle);

        transform.eulerAngles = new Vector3(transform.eulerAngles.x, finalAngle, transform.eulerAngles.z);        
    }

    public Vector3 GetVelocity()
    {
        return m_speedDirection * m_currentSpeed;
    }
    #endregion

    #region END

    #endregion
}
