/*
 * Drives a top-down chase camera that follows the static target, raising height and shifting
 * forward offset and field of view as the car's speed rises, and can pan to a secondary point and
 * back. Update is a small state machine: Normal follows directly; FadeInToSecondary eases toward a
 * fixed view of the secondary point; StayInSecondary holds there; FadeOutFromSecondary eases back.
 * During those last three states UpdateMainTargetInfo keeps advancing a buffered follow camera, so
 * the fade-out lands where normal following would be. target must be set before InitTargetInfoFlag
 * is raised.
 */
using System;
using I2.Loc;
using UnityEngine;

public class SmoothFollowcam : MonoBehaviour
{
    public float m_inGameAngle = 32f;

    /// <summary>
    /// Derived in InitGameCamera from m_minSpeedForwardOffset scaled by the height ratio.
    /// </summary>
    private float m_maxSpeedForwardOffset;

    public float m_minSpeedHeight = 23f;

    public float m_maxSpeedHeight = 36f;

    public float m_minSpeedFov = 65f;

    public float m_maxSpeedFov = 65f;

    public float m_minSpeedForwardOffset = 6f;

    public float m_timeToReachHeight = 1.2f;

    /// <summary>
    /// SmoothDamp velocity for the height, carried between frames by whichever follow (direct or
    /// buffered) is running.
    /// </summary>
    private float m_currentHeightSpeed;

    public float m_rotationSpeedFactor = 0.8f;

    public float m_minRotationSpeed = 0.2f;

    public float m_maxRotationSpeed = 140f;

    private float m_gameAngleTan;

    private float m_differenceFactor;

    /// <summary>
    /// Raising this makes the next Update read the CarController from target and run
    /// InitGameCamera.
    /// </summary>
    public static bool InitTargetInfoFlag;

    public static bool CarInputIsActive;

    /// <summary>
    /// Camera position minus look-at point from the last Normal frame; ActivateSecondaryTarget
    /// reuses it to frame the secondary point from the same angle.
    /// </summary>
    private Vector3 m_lastTargetCamDelta;

    private CarController m_carController;

    private Vector3 m_bufferCamPosition;

    private Quaternion m_bufferCamRotation;

    private float m_bufferCamFov;

    private Vector3 m_bufferCamTargetPos;

    private CameraState m_cameraState;

    private float m_cameraStateTimer;

    private float m_stateTargetTime;

    private float m_stateStayTime;

    private float m_stateFadeOutTime;

    private Vector3 m_stateStartCamPos;

    private Vector3 m_stateStartTargetPos;

    private float m_stateStartFov;

    private Vector3 m_stateEndCamPos;

    private Vector3 m_stateEndTargetPos;

    private float m_stateEndFov;

    public static Transform target;

    private void InitGameCamera()
    {
        // With the defaults 36 / 23 ≈ 1.565, so the max-speed offset becomes 6 × 1.565 ≈ 9.39;
        // tan(32°) ≈ 0.625.
        m_differenceFactor = m_maxSpeedHeight / m_minSpeedHeight;
        m_maxSpeedForwardOffset = m_minSpeedForwardOffset * m_differenceFactor;
        m_gameAngleTan = Mathf.Tan(m_inGameAngle * ((float)Math.PI / 180f));
        m_cameraState = CameraState.Normal;
        GameManager.ShowLoadingScreen(false);
    }

    private float GetRealHeight(float currentSpeedFactor)
    {
        return Mathf.Lerp(m_minSpeedHeight, m_maxSpeedHeight, currentSpeedFactor);
    }

    private float GetRealOffset(float currentSpeedFactor)
    {
        return Mathf.Lerp(m_minSpeedForwardOffset, m_maxSpeedForwardOffset, currentSpeedFactor);
    }

    private float GetRealFov(float currentSpeedFactor)
    {
        return Mathf.Lerp(m_minSpeedFov, m_maxSpeedFov, currentSpeedFactor);
    }

    public void ResetCameraValues(Vector3 targetPosition, Vector3 targetForward)
    {
        Vector3 position = targetPosition;
        // Horizontal distance giving the in-game angle at this height, e.g. 23 × 0.625 ≈ 14.4.
        // m_gameAngleTan is zero until InitGameCamera runs, which would put the camera straight
        // above the target.
        float backDistance = m_minSpeedHeight * m_gameAngleTan;
        position -= targetForward * backDistance;
        position.y = m_minSpeedHeight;
        base.transform.position = position;
        base.transform.LookAt(targetPosition);
        Camera.main.fieldOfView = m_minSpeedFov;
    }

    private void Update()
    {
        if (InitTargetInfoFlag)
        {
            InitTargetInfoFlag = false;
            m_carController = target.gameObject.GetComponent<CarController>();
            InitGameCamera();
        }
        float deltaTime = Time.deltaTime;
        // The timer ticks down and clamps at zero even while there is no target; each state
        // compares it with exactly zero to advance.
        if (m_cameraStateTimer > 0f)
        {
            m_cameraStateTimer -= deltaTime;
            if (m_cameraStateTimer < 0f)
            {
                m_cameraStateTimer = 0f;
            }
        }
        if (!target)
        {
            return;
        }
        switch (m_cameraState)
        {
            case CameraState.Normal:
                {
                    Vector3 position = base.transform.position;
                    Quaternion rotation = base.transform.rotation;
                    FollowMainTarget(position, rotation, target.position, target.rotation, out var resultCameraPos, out var resultTargetPos, out var resultFov);
                    base.transform.position = resultCameraPos;
                    base.transform.LookAt(resultTargetPos);
                    Camera.main.fieldOfView = resultFov;
                    m_lastTargetCamDelta = resultCameraPos - resultTargetPos;
                    break;
                }
            case CameraState.FadeInToSecondary:
                {
                    // progress runs from 0 to 1 over the state. The sine of Lerp(-π/2, π/2,
                    // progress) turns it into an ease-in-out curve, e.g. 0.25 → 0.146 and 0.5 →
                    // 0.5.
                    float progress = 1f - m_cameraStateTimer / m_stateTargetTime;
                    float halfPi = (float)Math.PI / 2f;
                    progress = Mathf.Sin(Mathf.Lerp(0f - halfPi, halfPi, progress)) * 0.5f + 0.5f;
                    // The state switches when the timer reaches zero, but this frame is still
                    // drawn with progress 1.
                    if (m_cameraStateTimer == 0f)
                    {
                        m_cameraState = CameraState.StayInSecondary;
                        m_cameraStateTimer = m_stateStayTime;
                        m_stateTargetTime = m_stateStayTime;
                    }
                    UpdateMainTargetInfo();
                    Vector3 cameraPos = Vector3.Lerp(m_stateStartCamPos, m_stateEndCamPos, progress);
                    Vector3 lookAtPos = Vector3.Lerp(m_stateStartTargetPos, m_stateEndTargetPos, progress);
                    float fov = Mathf.Lerp(m_stateStartFov, m_stateEndFov, progress);
                    base.transform.position = cameraPos;
                    base.transform.LookAt(lookAtPos);
                    Camera.main.fieldOfView = fov;
                    break;
                }
            case CameraState.StayInSecondary:
                // The transform stays where the fade-in ended; only the buffered follow advances.
                if (m_cameraStateTimer == 0f)
                {
                    m_cameraState = CameraState.FadeOutFromSecondary;
                    m_cameraStateTimer = m_stateFadeOutTime;
                    m_stateTargetTime = m_stateFadeOutTime;
                }
                UpdateMainTargetInfo();
                break;
            case CameraState.FadeOutFromSecondary:
                {
                    float progress = 1f - m_cameraStateTimer / m_stateTargetTime;
                    float halfPi = (float)Math.PI / 2f;
                    progress = Mathf.Sin(Mathf.Lerp(0f - halfPi, halfPi, progress)) * 0.5f + 0.5f;
                    if (m_cameraStateTimer == 0f)
                    {
                        m_cameraState = CameraState.Normal;
                        m_stateTargetTime = 0f;
                    }
                    UpdateMainTargetInfo();
                    // Blends from the fixed secondary view toward the buffered follow camera,
                    // which moves every frame, so at the end the transform matches where Normal
                    // resumes.
                    Vector3 cameraPos = Vector3.Lerp(m_stateEndCamPos, m_bufferCamPosition, progress);
                    Vector3 lookAtPos = Vector3.Lerp(m_stateEndTargetPos, m_bufferCamTargetPos, progress);
                    float fov = Mathf.Lerp(m_stateEndFov, m_bufferCamFov, progress);
                    base.transform.position = cameraPos;
                    base.transform.LookAt(lookAtPos);
                    Camera.main.fieldOfView = fov;
                    break;
                }
        }
    }

    private void UpdateMainTargetInfo()
    {
        FollowMainTarget(m_bufferCamPosition, m_bufferCamRotation, target.position, target.rotation, out var resultCameraPos, out var resultTargetPos, out var resultFov);
        m_bufferCamPosition = resultCameraPos;
        // The buffer rotation is rebuilt from the look direction because FollowMainTarget reads
        // yaw and forward from the rotation passed in.
        m_bufferCamRotation = Quaternion.LookRotation((resultTargetPos - resultCameraPos).normalized);
        m_bufferCamFov = resultFov;
        m_bufferCamTargetPos = resultTargetPos;
    }

    private void FollowMainTarget(Vector3 cameraPosition, Quaternion cameraRotation, Vector3 targetPosition, Quaternion targetRotation, out Vector3 resultCameraPos, out Vector3 resultTargetPos, out float resultFov)
    {
        float speedFactor = 0f;
        if (!object.ReferenceEquals(m_carController, null))
        {
            // Velocity times 3.6, divided by MaxSpeed and clamped, e.g. 10 → 36, with MaxSpeed 180
            // → 0.2. Without a CarController the factor stays 0.
            speedFactor = Mathf.Clamp01(m_carController.CurrentVelocity.magnitude * 3.6f / m_carController.MaxSpeed);
        }
        // Flattening the target to ground level makes the target height equal to the speed-based
        // height alone, e.g. Lerp(23, 36, 0.2) = 25.6.
        targetPosition.y = 0f;
        float targetYaw = targetRotation.eulerAngles.y;
        float targetHeight = targetPosition.y + GetRealHeight(speedFactor);
        float cameraYaw = cameraRotation.eulerAngles.y;
        float cameraHeight = cameraPosition.y;
        float yawDelta = Mathf.DeltaAngle(cameraYaw, targetYaw);
        // Turn rate is proportional to the yaw gap: a 90° gap gives 72°/s with the default 0.8,
        // clamped to 0.2–140°/s, then scaled by frame time.
        float rotationSpeed = Mathf.Abs(yawDelta * m_rotationSpeedFactor);
        rotationSpeed = Mathf.Clamp(rotationSpeed, m_minRotationSpeed, m_maxRotationSpeed);
        float yawStep = rotationSpeed * Time.deltaTime;
        cameraYaw = Mathf.MoveTowardsAngle(cameraYaw, targetYaw, yawStep);
        cameraHeight = Mathf.SmoothDamp(cameraHeight, targetHeight, ref m_currentHeightSpeed, m_timeToReachHeight);
        // Offset and FOV use a factor from the smoothed height, not from speed, so they lag with
        // it; equal or inverted min/max heights give 0.
        float heightFactor = ((!(m_maxSpeedHeight > m_minSpeedHeight)) ? 0f : Mathf.Clamp01((cameraHeight - m_minSpeedHeight) / (m_maxSpeedHeight - m_minSpeedHeight)));
        Quaternion cameraYawRotation = Quaternion.Euler(0f, cameraYaw, 0f);
        Vector3 lookAtPos = targetPosition;
        float realOffset = GetRealOffset(heightFactor);
        // The forward offset follows the camera's incoming facing, flattened to the ground plane,
        // not the newly turned yaw.
        Vector3 cameraForward = cameraRotation * Vector3.forward;
        cameraForward.y = targetPosition.y;
        cameraForward.Normalize();
        lookAtPos = targetPosition + cameraForward * realOffset;
        Vector3 cameraPos = lookAtPos;
        // The camera sits behind the look-at point along the new yaw, at the distance that keeps
        // the in-game angle for the current height.
        float backDistance = cameraHeight * m_gameAngleTan;
        cameraPos -= cameraYawRotation * Vector3.forward * backDistance;
        cameraPos.y = cameraHeight;
        resultCameraPos = cameraPos;
        resultTargetPos = lookAtPos;
        resultFov = GetRealFov(heightFactor);
    }

    public void ActivateSecondaryTarget(float fadeInTime, float stayTime, float fadeOutTime, Vector3 targetPos, float endFov = 0f)
    {
        // Requests made while a secondary sequence is running are ignored.
        if (m_cameraState != CameraState.Normal)
        {
            return;
        }
        m_stateTargetTime = fadeInTime;
        m_cameraStateTimer = fadeInTime;
        m_cameraState = CameraState.FadeInToSecondary;
        m_stateStayTime = stayTime;
        m_stateFadeOutTime = fadeOutTime;
        m_stateEndCamPos = targetPos + m_lastTargetCamDelta;
        m_stateEndTargetPos = targetPos;
        // An endFov of zero or less keeps the current field of view.
        m_stateEndFov = ((!(endFov > 0f)) ? Camera.main.fieldOfView : endFov);
        m_stateStartCamPos = base.transform.position;
        // The start look-at point is reconstructed from the stored delta instead of being read
        // from the target.
        m_stateStartTargetPos = base.transform.position - m_lastTargetCamDelta;
        m_stateStartFov = Camera.main.fieldOfView;
        // Seeds the buffered follow with the current view, so UpdateMainTargetInfo advances from
        // here.
        m_bufferCamPosition = m_stateStartCamPos;
        m_bufferCamRotation = base.transform.rotation;
        m_bufferCamFov = m_stateStartFov;
        m_bufferCamTargetPos = m_stateStartTargetPos;
    }
}
