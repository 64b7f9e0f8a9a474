/*
 * Turns touch or mouse presses into steering and throttle for the player's car and passes them to
 * CarController on every physics step. FixedUpdate runs a fixed sequence: it samples the surface
 * grip under each wheel, tracks a pit-maneuver target, reads input in CircleInput, scores drift
 * and high-speed events, then applies yaw and Move in FakeFixedUpdate. After that it animates the
 * wheels, fades the drift mixer value and updates shader values. A small state machine
 * (m_carUserState) picks between player input and scripted reactions (pit maneuver, shot reaction,
 * ramming hit), and each reaction overrides input until its timer runs out. Other systems call the
 * public methods to start those reactions, apply damage, and reset pose, velocity and camera.
 */
using System;
using DarkTonic.MasterAudio;
using PoolSystem;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Awake also reads a HealthController (including its renderer) and a Rigidbody from this object.
/// This attribute does not add those two components.
/// </summary>
[RequireComponent(typeof (CarController))]
public class CarUserControl : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake. The Move, wheel and grip calls all go through this controller.
    /// </summary>
    private CarController   m_carController;
    private HealthController m_healthController;
    private Rigidbody       m_rigidBody;

    /// <summary>
    /// Magnitude of CarController.CurrentVelocity, refreshed in CircleInput each step before the
    /// health check. It drives wheel spin, the inertia correction and grip-based steering.
    /// </summary>
    private float           m_currentPlayerSpeed;
    /// <summary>
    /// Looked up on Camera.main only when first needed, then kept.
    /// </summary>
    private SmoothFollowcam m_smoothFollowCam;

    /// <summary>
    /// Only the group names are used, to play, stop or re-pitch sounds through MasterAudio.
    /// </summary>
    public DynamicSoundGroup m_sirenSFX;
    [SerializeField] public DynamicSoundGroup m_acelerationSFX;
    [SerializeField] public DynamicSoundGroup m_decelerationSFX;
    [SerializeField] private DynamicSoundGroup m_startEngineSFX;
    [SerializeField] private DynamicSoundGroup m_crashSFX;
    [SerializeField] public DynamicSoundGroup m_driftSoundLongSFX;
    [SerializeField] private DynamicSoundGroup m_shotAtPlayerSFX;

    /// <summary>
    /// Skidmarks are drawn only when both anchors are assigned (see m_skidmarkInit).
    /// </summary>
    [SerializeField] private GameObject    m_skidmarkObjectLeft;
    [SerializeField] private GameObject    m_skidmarkObjectRight;
    /// <summary>
    /// Turned on when a pit maneuver starts and off when its timer ends.
    /// </summary>
    [SerializeField] private GameObject    m_speedyFX;
    [SerializeField] private GameObject    m_dustParticleSystemPrefab;
    /// <summary>
    /// Dust prefab used for drift smoke. Without an anchor it is parented to the car 2.5 units back
    /// and 0.5 up.
    /// </summary>
    [Tooltip("If empty it will use a default position")]
    [SerializeField] private Transform     m_dustAnchor;

    /// <summary>
    /// Hit effects are pooled and parented to the car 2.5 units ahead. They are released after
    /// their approximate particle duration.
    /// </summary>
    [SerializeField] private GameObject    m_normalHitFXPrefab;
    [SerializeField] private GameObject    m_pitHitFXPrefab;
    [SerializeField] private GameObject    m_superPitHitFXPrefab;
    [SerializeField] private GameObject    m_shotAtPlayerVFXPrefab;

    /// <summary>
    /// Pooled dust instance that lives while drift effects are active. It is released through
    /// ReleaseAfterTime when the drift ends or is aborted.
    /// </summary>
    private GameObject m_dustVFXInstance;
    /// <summary>
    /// Held from the start of a shot reaction until its timer ends, then released after 0.1 s.
    /// </summary>
    private GameObject m_shotAtPlayerVFXInstance;

    /// <summary>
    /// Range 0..1. Higher values mean less inertia correction and a shorter smooth time towards the
    /// target yaw. At 0.5, inertia is Lerp(7,0,0.5)=3.5 and base smooth time is
    /// Lerp(0.23,0.21,0.5)=0.22 s.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField] private float m_fakeHandlingFactor = 0.5f;

    /// <summary>
    /// Added to an obstacle's slowdown factor before clamping to 0..1. SetAccelerationUpgrade sets
    /// it.
    /// </summary>
    [Range(-1f, 1f)]
    [SerializeField] private float m_hitSlowdownOffset;

    /// <summary>
    /// Start and end values of the "PoliceBrakeVolume" mixer fade that runs while drifting. The
    /// fade drops by m_deltaVolume per fixed step, so -5 reaches -15 after 10 steps.
    /// </summary>
    [SerializeField] private float m_startVolume    = -5f;
    [SerializeField] private float m_targetVolume   = -15f;

    [SerializeField] private AudioMixer m_audioMixer;

    /// <summary>
    /// Current fade value. It is pushed to the mixer before being lowered, then reset to
    /// m_startVolume when the drift sound stops.
    /// </summary>
    private float m_currentVolume;
    private float m_deltaVolume         = 1f;
    private bool  m_fadeOut             = false;
    /// <summary>
    /// Bounds for GetInertiaFactor: handling 0 gives 7 and handling 1 gives 0.
    /// </summary>
    private float m_maxInertiaFactor    = 7f;
    private float m_minInertiaFactor    = 0f;

    /// <summary>
    /// Drift effects need the speed factor above 0.85 and a smoothed yaw rate of at least 80
    /// degrees per second.
    /// </summary>
    private float m_minDriftSpeedFactor = 0.85f;
    private float m_minDriftAngleSpeed  = 80f;

    private bool m_skidmarkInit         = false;
    private bool m_driftDustInit        = false;
    private bool m_driftEffectsActive   = false;
    /// <summary>
    /// Scales the skid intensity derived from the speed factor.
    /// </summary>
    private float m_skidIntensityFactor = 0.8f;

    /// <summary>
    /// Result of starting the long drift sound. It is checked before the sound is stopped and the
    /// fade reset.
    /// </summary>
    PlaySoundResult m_driftSoundResult;

    public float CurrentSpeed
    {
        get
        {
            return m_currentPlayerSpeed;
        }
    }

    /// <summary>
    /// While true, CircleInput masks all press input.
    /// </summary>
    public bool BlockInput
    {
        get;
        set;
    }

    /// <summary>
    /// Set to 0 while driving and 1 when braking to a stop. A change between the two swaps the
    /// acceleration and deceleration sounds.
    /// </summary>
    public float  Handbrake
    {
        get;
        private set;
    }

    /// <summary>
    /// When true, the drag distance sets the target speed. Otherwise any press asks for full speed.
    /// </summary>
    public bool m_useInputSpeed     = false;
    /// <summary>
    /// Cleared at the start of each FixedUpdate, then set by CircleInput. It is published to
    /// SmoothFollowcam and switches the back lights.
    /// </summary>
    private bool m_inputIsActive    = false;
    /// <summary>
    /// Returns 0 in any reaction state, so callers only see the real target during normal driving.
    /// </summary>
    public float TargetSpeedFactor
    {
        get
        {
            if (m_carUserState == CarUserState.Normal)
            {
                return m_targetSpeedFactor;
            }
            else
            {
                return 0f;
            }
        }
    }


    /// <summary>
    /// Set to half the screen width in Awake. CircleCenterY gets the same value, so the reference
    /// point sits w/2 from the bottom edge, not necessarily at the screen centre.
    /// </summary>
    public float CircleCenterX
    {
        get;
        private set;
    }

    public float CircleCenterY
    {
        get;
        private set;
    }

    /// <summary>
    /// Pixel distances from the centre. Below the minimum a press gives zero magnitude, and the
    /// maximum maps to magnitude 1.
    /// </summary>
    public float CircleMinLimit
    {
        get
        {
            return m_circleMinLimit;
        }
    }

    public float CircleMaxLimit
    {
        get
        {
            return m_circleMaxLimit;
        }
    }

    /// <summary>
    /// Pixel position of the press that is steering this step. It is zeroed at the start of every
    /// CircleInput pass.
    /// </summary>
    public float PixelX
    {
        get;
        private set;
    }

    public float PixelY
    {
        get;
        private set;
    }

    /// <summary>
    /// Normalised 0..1 drag distance after the deadzone. It is scaled down during a ramming
    /// reaction.
    /// </summary>
    public float m_circleInputMagnitude
    {
        get;
        private set;
    }

    /// <summary>
    /// When set, an active press brakes the car to a stop instead of steering it.
    /// </summary>
    private bool m_noInputEndMission    = false;

    private CarUserState m_carUserState = CarUserState.Normal;

    # region RammingHit Reaction
    /// <summary>
    /// m_rammingHitTimer counts down from m_rammingHitMaxTime in CircleInput, and the state returns
    /// to Normal when it reaches zero. m_disableForce holds the suspect's forward direction.
    /// m_rammingDeltaPoint is the averaged contact point relative to the car.
    /// </summary>
    private float m_rammingHitTimer = 0f;
    private float m_rammingHitMaxTime = 1f;
    private Vector3 m_disableForce;
    private Vector3 m_rammingHitPoint;
    private Vector3 m_rammingDeltaPoint;
    #endregion

    # region ShotAtPlayerReaction
    /// <summary>
    /// The shot reaction runs for 0.8 s and sweeps the yaw by up to m_shotReactionAngle degrees per
    /// second, with the sign set by the shooter's side.
    /// </summary>
    private float m_shotReactionTimer   = 0f;
    private float m_shotReactionMaxTime = 0.8f;
    private float m_shotReactionAngle   = 0f;
    #endregion

    # region PitManeuver Controls
    /// <summary>
    /// m_pitManeuverCarId is -1 when there is no target. m_checkPitManeuverTimer is the grace
    /// period for keeping a target that just dropped out of the traffic query.
    /// </summary>
    private float m_pitManeuverTimer        = 0f;
    private float m_pitManeuverMaxTime      = 2.5f;
    private float m_pitManeuverStartSpeed   = 0f;

    private float m_checkPitManeuverTimer   = 0f;
    private int m_pitManeuverCarId = -1;

    /// <summary>
    /// Set by StartSuperPit and cleared when the maneuver ends. It only selects which hit effect
    /// PitManeuverHit spawns.
    /// </summary>
    private bool m_isSuperPit = false;
    private int m_superPitDamage = 10000;
    #endregion

    /// <summary>
    /// m_currentSpeedFactor moves towards m_targetSpeedFactor at 1 per second and is passed to Move
    /// as the speed scale.
    /// </summary>
    private float m_currentSpeedFactor  = 1f;
    private float m_targetSpeedFactor   = 1f;
    [Range(0f,1f)]
    [SerializeField] private float m_minSpeedFactor = 0.5f;

    /// <summary>
    /// Values sent to CarController.Move in FakeFixedUpdate. CircleInput sets them, and the ramming
    /// reaction can override them.
    /// </summary>
    private float m_activeInputX        = 0f;
    private float m_activeInputY        = 0f;
    private float m_activeInputHandbrake = 0f;

    /// <summary>
    /// PlayerHitObstacle stores a one-shot slowdown here. The next CircleInput multiplies the speed
    /// factor by it and clears the flag.
    /// </summary>
    private float m_forceSlowdownFactor = 1f;
    private bool m_forceSlowdownHit     = false;

    /// <summary>
    /// Width in pixels used to size the virtual steering circle.
    /// </summary>
    private float m_screenWidth;

    /// <summary>
    /// With a 1080 px width the radius is 540, so the deadzone is 10.8 px and m_circleMaxLimit is
    /// 486 px.
    /// </summary>
    private float m_circleDeadzoneFactor    = 0.02f;    // responsable for the input size required to start moving the car
    private float m_circleMaxRadius         = 0f;
    private float m_circleMinLimit          = 0f;
    private float m_circleMaxLimit          = 0f;
    private float m_circleLimitFactor       = 0.9f;
    private Vector2 m_circleInputDirection  = Vector2.zero;
    /// <summary>
    /// Target yaw in degrees that the car smooth-damps towards. It comes from the touch raycast or
    /// from grip-difference steering.
    /// </summary>
    private float m_lastTargetAngleXZ       = 0f;
    /// <summary>
    /// Smooth-time range for SmoothDampAngle. Handling picks a value in it, and low grip adds up to
    /// the range width on top.
    /// </summary>
    private float m_minSmoothTimeForAngle   = 0.21f;
    private float m_maxSmoothTimeForAngle   = 0.23f;
    /// <summary>
    /// Angular velocity carried between SmoothDampAngle calls.
    /// </summary>
    private float m_currentAngleSpeed       = 0f;

    private float m_speedModifier       = 0f;

    /// <summary>
    /// Set in CircleInput and read by CheckDriftEvents later in the same FixedUpdate. m_driftBegin
    /// and m_driftStopped hold for one step only.
    /// </summary>
    private float m_driftTime           = 0f;
    private bool m_driftBegin           = false;
    private bool m_driftStopped         = false;

    /// <summary>
    /// Time and distance spent above the high-speed threshold since the last report.
    /// </summary>
    private float m_speedRespectTimer = 0f;
    private float m_highSpeedDelta    = 0f;

    /// <summary>
    /// Yaw in degrees that FakeFixedUpdate applies through MoveRotation. Normal steering, pit
    /// steering and the shot reaction all write it.
    /// </summary>
    private float m_lastEulerAngleY = 0f;
    /// <summary>
    /// Starts at 1, so the first change to driving plays the acceleration sound.
    /// </summary>
    private float m_prevHandbreak   = 1f;

    /// <summary>
    /// Length of the camera surprise sequence. Input is ignored while it is positive.
    /// </summary>
    private float m_cameraEventTimer = 0f;

    /// <summary>
    /// Position at the previous step, used to add up distance travelled at high speed.
    /// </summary>
    private Vector3 m_lastPos = Vector3.zero;

    bool m_trainingFailedFlag = false;
    public bool TrainingFailedFlag
    {
        get
        {
            return m_trainingFailedFlag;
        }
        set
        {
            m_trainingFailedFlag = value;
        }
    }

    # region wheel controllers
    [SerializeField] private GameObject m_wheelFrontLeft;
    [SerializeField] private GameObject m_wheelFrontRight;
    [SerializeField] private GameObject m_wheelBackLeft;
    [SerializeField] private GameObject m_wheelBackRight;
    /// <summary>
    /// Awake turns wheel animation on only if the diameter is positive and all four wheel objects
    /// are set.
    /// </summary>
    [SerializeField] private float m_wheelDiameter = 1f;
    private float m_wheelPerimeter;

    /// <summary>
    /// Accumulated spin angle in degrees, kept in 0..360. It starts from the front-left wheel's
    /// initial local X angle.
    /// </summary>
    private float m_wheelAngleX         = 0f;
    private float m_wheelAngleY         = 0f;
    /// <summary>
    /// Front wheels steer to at most 45 degrees, turning at 90 degrees per second.
    /// </summary>
    private float m_maxWheelAngle       = 45f;
    private float m_wheelSpeedAngleY    = 90f;

    private bool m_updateWheels = false;
    /// <summary>
    /// Remaining yaw between the smoothed angle and the target. It is reset to 0 each step unless
    /// normal steering runs, and it sets the front wheel angle.
    /// </summary>
    private float m_lastInputAngleDelta;
    # endregion

    /// <summary>
    /// Starts at -1 so the first step is not treated as landing after being airborne.
    /// </summary>
    private int m_wheelsOnGround = -1;
    /// <summary>
    /// Indexed 0 front right, 1 front left, 2 back right, 3 back left, matching the
    /// GetWheelPosition calls in UpdateWheels. Grip defaults to 1 every step unless a GripInfo
    /// surface is found.
    /// </summary>
    private float[] m_wheelGripFactor = new float[4];
    private bool[] m_wheelDisableDrift = new bool[4];

    /// <summary>
    /// Press state of the previous and current step, used to spot the start of a press.
    /// m_controllingCar is decided at that moment.
    /// </summary>
    private bool m_prevInputStatus      = false;
    private bool m_currentInputStatus   = false;
    private bool m_controllingCar       = false;

    /// <summary>
    /// Time spent with no wheel on the ground. Past TrafficManager.m_maxPlayerAirTime, the car is
    /// put back at m_lastValidPosition and m_lastValidRotation.
    /// </summary>
    private float m_invalidPositionTimer = -10f;
    private Vector3 m_lastValidPosition;
    private Quaternion m_lastValidRotation;

    # region gripEffectInstance
    /// <summary>
    /// Per-wheel surface effects. The Old arrays hold the previous step's prefab and on/off state
    /// so changes can be detected.
    /// </summary>
    private GameObject[] m_gripEffectInstance           = new GameObject[4];
    private GameObject[] m_wheelGripEffectPrefab        = new GameObject[4];
    private GameObject[] m_wheelGripEffectOldPrefab     = new GameObject[4];
    private bool[] m_wheelGripEffectState               = new bool[4];
    private bool[] m_wheelGripEffectOldState            = new bool[4];

    private float[] m_wheelGripEffectAngleX = new float[4];
    private float[] m_wheelGripEffectAngleY = new float[4];
    #endregion

    private Renderer m_renderer = null;
    /// <summary>
    /// Last values written to the material, so the property block is only set when one of them
    /// changes.
    /// </summary>
    bool m_lastinputStatus;
    float m_lastHealthRatio;

    /// <summary>
    /// Shader property names for the back-light intensity and the damage cutoff.
    /// </summary>
    public static string s_backLightName = "_BackLightsValue";
    public static string s_damagePropertyCutoff = "_Cutoff";
    /// <summary>
    /// Reset to -1 whenever a drift ends. Otherwise the index returned by AddSkidMark is passed
    /// back on the next call.
    /// </summary>
    int m_leftSkidLastIndex = -1;
    int m_rightSkidLastIndex = -1;

    /// <summary>
    /// During the first m_applyForceTime seconds of a ramming reaction an impulse is applied. Its
    /// weight falls from 1 to 0 and is scaled by m_suspectHitForceMultiplier.
    /// </summary>
    [Range(0f,1f)]
    [SerializeField] private float m_applyForceTime = 0.25f;
    [SerializeField] private float m_suspectHitForceMultiplier = 8f;
    /// <summary>
    /// Caches components, decides which optional effects are configured and sizes the steering
    /// circle from the screen width. It also records the starting yaw and initial fade value.
    /// </summary>
    private void Awake()
    {
        m_renderer          = GetComponent<HealthController>().GetRenderer();
        m_carController     = GetComponent<CarController> ();
        m_healthController  = GetComponent<HealthController> ();
	    m_rigidBody         = GetComponent<Rigidbody> ();

        if(m_skidmarkObjectLeft != null && m_skidmarkObjectRight != null)
        {
            m_skidmarkInit = true;
        }

        if(m_dustParticleSystemPrefab != null)
        {
            m_driftDustInit = true;
        }

        Handbrake           = 1f;

        // On touch devices the device resolution width is used. Otherwise the game window width is
        // used.
        if(Input.touchSupported)
        {
            Resolution resolution   = Screen.currentResolution;
            m_screenWidth           = resolution.width;
        }
        else
        {
            m_screenWidth   = Screen.width;
        }

        // The circle radius is half the screen width, and both limits are fractions of it.
        m_circleMaxRadius           = m_screenWidth * 0.5f;
        CircleCenterX           = m_circleMaxRadius;
        CircleCenterY           = m_circleMaxRadius;

        m_circleMinLimit        = m_circleMaxRadius * m_circleDeadzoneFactor;
        m_circleMaxLimit        = m_circleMaxRadius * m_circleLimitFactor;
        
        m_carUserState          = CarUserState.Normal;
        m_lastEulerAngleY       = transform.eulerAngles.y;

        m_currentVolume         = m_startVolume;

        if(m_wheelDiameter > 0f && 
            m_wheelFrontLeft    != null && m_wheelFrontRight    != null &&
            m_wheelBackLeft     != null && m_wheelBackRight     != null)
        {
            // Perimeter = PI * diameter, so a 1-unit wheel turns once every 3.14 units travelled.
            m_wheelPerimeter    = Mathf.PI * m_wheelDiameter;
            m_wheelAngleX       = m_wheelFrontLeft.transform.localEulerAngles.x;

            m_updateWheels      = true;    
        }
        

        m_controllingCar        = true;
       
    }

    /// <summary>
    /// Lets the car be steered again. The next press start re-checks whether it began over UI.
    /// </summary>
    public void ResetUserControl()
    {
        m_controllingCar        = true;
    }

    /// <summary>
    /// Points both yaw targets at the current heading, so smoothing does not turn the car back to
    /// an older heading after a teleport or hit.
    /// </summary>
    public void ResetCarInputAngleY()
    {
        float angle             = transform.eulerAngles.y;
        m_lastEulerAngleY      = angle;
        m_lastTargetAngleXZ    = angle;
    }
    /// <summary>
    /// A fresh property block is filled only when the back-light state or health ratio changed.
    /// Otherwise it stays empty and the renderer is untouched. Both values are always written
    /// together because SetPropertyBlock replaces the renderer's whole block. Back lights are 0
    /// while input is active and 2 otherwise.
    /// </summary>
    private void UpdateShaderFXParameters()
    {
        MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
        bool blPosChanged = m_lastinputStatus != m_inputIsActive;
        float backLightValue = m_inputIsActive ? 0f : 2f;
        m_lastinputStatus = m_inputIsActive;

        float healthRatio = m_healthController.GetHealthRatio();
        bool healtChanged = m_lastHealthRatio != healthRatio;

        m_lastHealthRatio = healthRatio;
        if (blPosChanged || healtChanged)
        {
            materialPropertyBlock.SetFloat(s_backLightName, backLightValue);
            materialPropertyBlock.SetFloat(s_damagePropertyCutoff, healthRatio);
        }

        if (!materialPropertyBlock.isEmpty)
        {
            m_renderer.SetPropertyBlock(materialPropertyBlock);
        }
    }

    public void ResetVelocity()
    {
        m_rigidBody.velocity    = Vector3.zero;
        m_currentPlayerSpeed    = 0f;
    }

    /// <summary>
    /// ReferenceEquals tests for a real null reference and skips Unity's overloaded null check. If
    /// there is no main camera, nothing happens.
    /// </summary>
    public void ResetCameraToPlayer()
    {
        if(object.ReferenceEquals(m_smoothFollowCam, null))
        {
            if(Camera.main)
            {
                m_smoothFollowCam = Camera.main.GetComponent<SmoothFollowcam>();
                m_smoothFollowCam.ResetCameraValues(transform.position, transform.forward);
            }
        }
        else
        {
            m_smoothFollowCam.ResetCameraValues(transform.position, transform.forward);
        }
    }

    /// <summary>
    /// Step order matters. Grip is sampled before input so steering and smooth time use this step's
    /// surfaces. CircleInput sets the drift flags that CheckDriftEvents reads. FakeFixedUpdate then
    /// applies the inputs chosen above.
    /// </summary>
    private void FixedUpdate()
    {
        float deltaTime = Time.fixedDeltaTime;
        
        // When the surprise sequence ends, camera movement status is set back to false. This
        // countdown runs even when the traffic manager is missing.
        if (m_cameraEventTimer > 0f)
        {
            m_cameraEventTimer -= deltaTime;
            if (m_cameraEventTimer <= 0f)
            {
                m_cameraEventTimer = 0f;
                PauseManager.Instance.SetCameraMovementStatus(false);
            }
        }

        // No driving logic runs until a TrafficManager instance exists.
        if(object.ReferenceEquals(TrafficManager.Instance, null))
        {
            return;
        }

        // Cleared before CircleInput, so any early return there leaves input inactive for this
        // step.
        m_inputIsActive = false;

        CheckWheelsGrip();

        CheckPitManeuverCars(deltaTime);
        CircleInput(deltaTime);

        SmoothFollowcam.CarInputIsActive = m_inputIsActive;

        CheckDriftEvents     (deltaTime);
        CheckSpeedRespect    (deltaTime);

        FakeFixedUpdate();
        UpdateWheels(deltaTime);
        // While a drift sound is active, the mixer value is stepped down once per fixed step and
        // clamped between the target and start values.
        if(m_fadeOut)
        {
            SetMusicVolume("PoliceBrakeVolume", m_currentVolume);
            m_currentVolume = Mathf.Clamp(m_currentVolume - m_deltaVolume, m_targetVolume, m_startVolume);
        }
        UpdateShaderFXParameters();
    }

    /// <summary>
    /// Every 5 s of continuous driving above the threshold, reports the distance covered to the
    /// achievement manager and raises a high-speed respect event. Dropping below the threshold
    /// resets both counters.
    /// </summary>
    private void CheckSpeedRespect(float deltaTime)
    {
        float minSpeedForRespect    = 19f;    // approx 70Km/H
        float highSpeedCheckTime    = 5f;    // raise event each x seconds while driving at high speed

        float currentSpeed2         = m_carController.CurrentVelocity.sqrMagnitude;
        // Compares squared speeds, so no square root is needed.
        if(currentSpeed2 < minSpeedForRespect * minSpeedForRespect)
        {
            m_speedRespectTimer = 0f;
            m_highSpeedDelta    = 0f;
        }
        else
        {
            m_speedRespectTimer += deltaTime;
            m_highSpeedDelta    += (transform.position - m_lastPos).magnitude;
            if(m_speedRespectTimer >= highSpeedCheckTime)
            {
                // Subtracting keeps the overshoot. At 5.02 s the next window starts from 0.02 s.
                m_speedRespectTimer -= highSpeedCheckTime;
                MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eDrive100MilesToTopSpeed, m_highSpeedDelta);
                m_highSpeedDelta           = 0f;
                PlayerStatsManager.Instance.ReducePenaltyRespect(transform.position, RespectTypeEarn.HighSpeed);
            }
        }

        m_lastPos = transform.position;
    }
    /// <summary>
    /// Begin resets the drift timer and active steps add to it. When the drift stops, the doughnut
    /// threshold is checked first and the long-skid threshold second, so at most one event is
    /// raised per drift. On the first drift step the timer is reset and then gets one step added.
    /// </summary>
    private void CheckDriftEvents(float deltaTime)
    {
        if(m_driftBegin)
        {
            m_driftTime = 0f;
        }
        if(m_driftEffectsActive)
        {
            m_driftTime += deltaTime;
        }
        if(m_driftStopped)
        {
            if(m_driftTime >= GameManager.Instance.m_doughnutTimer)
            {
                PlayerStatsManager.Instance.ReducePenaltyRespect(transform.position, RespectTypeEarn.Doughnut);
            }
            else if(m_driftTime >= GameManager.Instance.m_longSkidTimer)
            {
                PlayerStatsManager.Instance.ReducePenaltyRespect(transform.position, RespectTypeEarn.LongSkid);
            }
            m_driftTime = 0f;
        }
    }

    /// <summary>
    /// The slowdown is applied once, on the next CircleInput. With factor 0.4 and offset 0.1, the
    /// speed factor is multiplied by 0.5.
    /// </summary>
    public void PlayerHitObstacle(float slowdownFactor, int damage)
    {
        m_forceSlowdownFactor = Mathf.Clamp01(slowdownFactor);
        m_forceSlowdownHit = true;
        m_healthController.ApplyDamage(damage);
    }

    public void PlayerHitByVehicle(int damage)
    {
        m_healthController.ApplyDamage(damage);
    }

    /// <summary>
    /// Plays the engine start at pitch m_pitchEngine and the siren at full volume.
    /// </summary>
    public void PlayInitSFX()
    {
        MasterAudio.PlaySound(m_startEngineSFX.name, 1f, m_pitchEngine);
        MasterAudio.PlaySound(m_sirenSFX.name, 1f);
    }

    public float MaxMagnitude()
    {
        return m_circleMaxRadius;
    }

    public CarUserState GetCarUserState()
    {
        return m_carUserState;
    }

    public int GetPitManeuverDamage()
    {
        return m_carController.m_rammingController.GetPitDamage();
    }

    public int GetSuperPitManeuverDamage()
    {
        return m_superPitDamage;
    }

    /// <summary>
    /// Keeps a pit target while driving normally. A fresh candidate from TrafficManager always
    /// replaces the old one. If the query finds nothing, the previous target is kept for a 0.5 s
    /// grace period as long as IsCarStillValidForPitManeuver accepts it, and dropped when that
    /// check fails or the period ends. In any state other than Normal the timer is cleared, and the
    /// target is also cleared unless a pit maneuver is running, which still needs it.
    /// </summary>
    private void CheckPitManeuverCars(float deltaTime)
    {
        if (m_carUserState != CarUserState.Normal)
        {
            if (m_carUserState != CarUserState.DoingPitManeuver)
            {
                m_pitManeuverCarId = -1;
            }

            m_checkPitManeuverTimer = 0f;
            return;
        }

        int lastCarId = m_pitManeuverCarId;

        bool movingBehindTarget = false;
        // get the best car that should recieve a PIT maneuver
        int carId = MonoSingleton<TrafficManager>.Instance.GetValidCarForPitManeuver(transform.position, transform.forward, ref movingBehindTarget);
        if (carId < 0)
        {
            if (lastCarId >= 0)
            {
                if (m_checkPitManeuverTimer > 0f)
                {
                    m_checkPitManeuverTimer -= deltaTime;
                    if (m_checkPitManeuverTimer <= 0f)
                    {
                        m_checkPitManeuverTimer = 0f;
                        m_pitManeuverCarId = -1;
                    }
                    else
                    {
                        if (!MonoSingleton<TrafficManager>.Instance.IsCarStillValidForPitManeuver(m_pitManeuverCarId))
                        {
                            m_pitManeuverCarId = -1;
                            m_checkPitManeuverTimer = 0f;
                        }
                        else
                        {
                            // Good car still recievable, wait.
                        }
                    }
                }
                else
                {
                    // The grace timer is not running yet, so it starts now if the last car is
                    // still valid.
                    if (MonoSingleton<TrafficManager>.Instance.IsCarStillValidForPitManeuver(lastCarId))
                    {
                        m_checkPitManeuverTimer = 0.5f;
                        m_pitManeuverCarId = lastCarId; // we start recieving the last car
                    }
                    else
                    {
                        m_pitManeuverCarId = -1;
                    }
                }
            }
            else
            {
                m_pitManeuverCarId = -1;
            }
        }
        else
        {
            // we have a new candidate
            m_pitManeuverCarId = carId;
            m_checkPitManeuverTimer = 0f;
        }
    }

    /// <summary>
    /// True only in Normal state with a target id of 0 or more.
    /// </summary>
    public bool CanDoPitManeuver()
    {
        if (m_carUserState != CarUserState.Normal)
        {
            return false;
        }

        if (m_pitManeuverCarId < 0)
        {
            return false;
        }

        return true;
    }

    public int GetPitManeuverTarget()
    {
        return m_pitManeuverCarId;
    }

    /// <summary>
    /// Stores the current BaseTopSpeed and raises it 2.5x for 2.5 s, then CircleInput steers
    /// towards the target. Entering DoingPitManeuver keeps CheckPitManeuverCars from clearing
    /// m_pitManeuverCarId, which the steering code reads every step. The original top speed is
    /// restored when the timer reaches zero.
    /// </summary>
    public void StartPitManeuver()
    {
        m_carUserState                  = CarUserState.DoingPitManeuver;
        m_checkPitManeuverTimer         = 0f;
        m_pitManeuverTimer              = m_pitManeuverMaxTime;
        m_pitManeuverStartSpeed         = m_carController.BaseTopSpeed;
        m_carController.BaseTopSpeed    = m_carController.BaseTopSpeed * 2.5f;
        m_speedyFX.SetActive(true);
    }

    public void StartSuperPit()
    {
        m_isSuperPit = true;
        StartPitManeuver();
    }

    /// <summary>
    /// Cuts the remaining maneuver time to at most 0.2 s, so the boost ends shortly after contact.
    /// It also spawns the normal or super hit effect and raises a PIT respect event at the contact
    /// position.
    /// </summary>
    public void PitManeuverHit(Vector3 position)
    {
        float minimunAccpetedTime       = 0.2f;
        if(m_pitManeuverTimer > minimunAccpetedTime)
        {
            m_pitManeuverTimer = minimunAccpetedTime;
        }

        GameObject vfxInstance = null;
        if (m_isSuperPit)
        {
            vfxInstance = MonoSingleton<PoolManager>.Instance.GetInstance(m_superPitHitFXPrefab);
        }
        else
        {
            vfxInstance = MonoSingleton<PoolManager>.Instance.GetInstance(m_pitHitFXPrefab);
        }

        vfxInstance.transform.SetParent(transform);
        vfxInstance.transform.localPosition = Vector3.forward * 2.5f + Vector3.up * 0.5f;

        ParticleSystem mainParticleSystem = vfxInstance.GetComponent<ParticleSystem>();
        vfxInstance.GetComponent<PoolInstanceListener>().ReleaseAfterTime(Utilities.GetApproxParticlesDuration(mainParticleSystem), false);

        PlayerStatsManager.Instance.ReducePenaltyRespect(position, RespectTypeEarn.PIT);
    }

    public void ShowNormalHitEffect()
    {
        GameObject vfxInstance = MonoSingleton<PoolManager>.Instance.GetInstance(m_normalHitFXPrefab);
        vfxInstance.transform.SetParent(transform);
        vfxInstance.transform.localPosition = Vector3.forward * 2.5f + Vector3.up * 0.5f;

        ParticleSystem mainParticleSystem = vfxInstance.GetComponent<ParticleSystem>();
        vfxInstance.GetComponent<PoolInstanceListener>().ReleaseAfterTime(Utilities.GetApproxParticlesDuration(mainParticleSystem), false);
    }

    /// <summary>
    /// Bulletproof patrol vehicles only play a ricochet sound. Otherwise, and only from Normal
    /// state, it starts a 0.8 s forced swerve of 90..120 degrees. The swerve is negated when
    /// DeltaAngle from vehicleAngle to the car's yaw is negative.
    /// </summary>
    public void StartShotAtPlayerReaction(float vehicleAngle)
    {
        CardSystem.VehicleInstance vehicleInstance = GameManager.Instance.GetSelectedPatrol().PatrolVehicleInstance;
        if (vehicleInstance.GetDefinition().IsOfType(CardSystem.EVehicleType.eBulletproof))
        {
            MasterAudio.PlaySound3DFollowTransform("Armored_Riccos", transform);
        }
        else
        {
            if (m_carUserState == CarUserState.Normal)
            {
                m_carUserState = CarUserState.ShotAtPlayerReaction;

                m_shotAtPlayerVFXInstance = MonoSingleton<PoolManager>.Instance.GetInstance(m_shotAtPlayerVFXPrefab);
                m_shotAtPlayerVFXInstance.transform.SetParent(transform);
                m_shotAtPlayerVFXInstance.transform.localPosition = Vector3.forward * 1f + Vector3.up * 0.5f;
               
                m_shotReactionTimer     = m_shotReactionMaxTime;
                m_shotReactionAngle     = UnityEngine.Random.Range(90f, 120f);

                if (Mathf.DeltaAngle(vehicleAngle, transform.eulerAngles.y) < 0f)
                {
                    m_shotReactionAngle = -m_shotReactionAngle;
                }
            }
        }
    }

    /// <summary>
    /// Does not change the control state. Armored vehicles only play the ricochet sound. Other
    /// vehicles take damage and show the impact effect 1.2 units up, released after the particle
    /// duration or after 2 s if no ParticleSystem is found in its children.
    /// </summary>
    public void StartBombAtPlayerReaction(int damage, GameObject impactPrefab)
    {
        CardSystem.VehicleInstance vehicleInstance = GameManager.Instance.GetSelectedPatrol().PatrolVehicleInstance;
        if (vehicleInstance.GetDefinition().IsOfType(CardSystem.EVehicleType.eBulletproof))
        {
            MasterAudio.PlaySound3DFollowTransform("Armored_Riccos", transform);
        }
        else
        {
            m_healthController.ApplyDamage(damage);
            GameObject vfxInstance = PoolSystem.PoolManager.Instance.GetInstance(impactPrefab);
            vfxInstance.transform.SetParent(transform);
            vfxInstance.transform.localPosition = new Vector3(0f, 1.2f, 0f);

            ParticleSystem particleSystem = vfxInstance.GetComponentInChildren<ParticleSystem>();
            float releaseTime = (particleSystem != null) ? Utilities.GetApproxParticlesDuration(particleSystem) : 2f;
            vfxInstance.GetComponent<PoolInstanceListener>().ReleaseAfterTime(releaseTime, false);
        }

    }

    public void SetInputEndMission(bool newStatus)
    {
        m_noInputEndMission     = newStatus;
    }

    /// <summary>
    /// Ignored while a sequence is running. The total length is 0.3 + 0.7 + 0.4 = 1.4 s. Input
    /// stays blocked for that time, and FixedUpdate clears the camera movement status afterwards.
    /// </summary>
    public void StartCameraSurpriseState(Vector3 targetPos)
    {
        if(m_cameraEventTimer > 0f)
        {
            // we are on camera Surprise state, don't do a new one
            return;
        }
        // duration of the camera Surprise state with diferent phases
        float timeToTarget      = 0.3f;
        float surpriseTime      = 0.7f;
        float timeFromSurprise  = 0.4f;
        
        m_cameraEventTimer      = timeToTarget + surpriseTime + timeFromSurprise;

        PauseManager.Instance.SetCameraMovementStatus(true);
        if(object.ReferenceEquals(m_smoothFollowCam, null))
        {
            if(Camera.main)
            {
                m_smoothFollowCam = Camera.main.GetComponent<SmoothFollowcam>();
                m_smoothFollowCam.ActivateSecondaryTarget(timeToTarget, surpriseTime, timeFromSurprise, targetPos, 0);
            }
        }
        else
        {
            m_smoothFollowCam.ActivateSecondaryTarget(timeToTarget, surpriseTime, timeFromSurprise, targetPos, 0);
        }
    }

    /// <summary>
    /// Reads the press and chooses this step's throttle, handbrake, speed factor and target yaw.
    /// Scripted states (pit, shot) override the press. It also handles the air-time teleport,
    /// landing reset, obstacle slowdown, accel or brake sounds, and in normal driving the yaw
    /// smoothing and drift effects.
    /// </summary>
    private bool CircleInput(float deltaTime)
    {
        if(Camera.main == null)
        {
            return false;
        }

        if(PauseManager.Instance.InInputDelay())
        {
            return false;
        }

        float mouseX                        = 0f;
        float mouseY                        = 0f;

        PixelX                              = 0f;
        PixelY                              = 0f;
        m_circleInputDirection              = Vector2.zero;
        m_circleInputMagnitude              = 0f;

        // The ramming timer counts down here and returns the state to Normal. It runs before the
        // health and grounded checks, so it keeps running even when the rest of the pass is
        // skipped.
        if(m_rammingHitTimer > 0f)
        {
            m_rammingHitTimer               -= deltaTime;
            if(m_rammingHitTimer <= 0f)
            {
                m_rammingHitTimer           = 0f;
                m_carUserState              = CarUserState.Normal;
            }
        }

        m_currentPlayerSpeed                = m_carController.CurrentVelocity.magnitude;

        // With no health the pass stops here, and FakeFixedUpdate reuses whatever inputs were last
        // set.
        if(m_healthController.GetCurrentHealth() <= 0)
        {
            return false;
        }

        int oldWheelsOnGround               = m_wheelsOnGround;
        m_wheelsOnGround                    = m_carController.GetWheelsOnGround();

        // Landing after all wheels were airborne restores full current and target speed factors.
        if(oldWheelsOnGround == 0 && m_wheelsOnGround > 0)
        {
            m_currentSpeedFactor            =
            m_targetSpeedFactor             = 1f;
        }
        // A position is stored as the respawn point only with all four wheels down and the car
        // within 0.025 of y = 0. Its height is stored as 0.
        if(m_wheelsOnGround == 4)           // only regular position if the four wheels are on the ground
        {
            if(Mathf.Abs(transform.position.y) < 0.025f)  // already touching the ground
            {
                m_lastValidPosition         = transform.position;
                m_lastValidPosition.y       = 0f;
                m_lastValidRotation         = transform.rotation;
            }
        }
        
        // The dead layer counts as grounded, so a dead car is never teleported back.
        if(m_wheelsOnGround > 0 || gameObject.layer == GameConstants.s_LayerPlayerDead)
        {
            m_invalidPositionTimer          = 0f;
        }
        else
        {
            // After more than m_maxPlayerAirTime seconds airborne, the car is put back at the last
            // valid pose, velocity, yaw targets and camera are reset, and the same number of
            // seconds is added to the current objective.
            m_invalidPositionTimer          += deltaTime;
            if(m_invalidPositionTimer > TrafficManager.Instance.m_maxPlayerAirTime)
            {
                transform.position          = m_lastValidPosition;
                transform.rotation          = m_lastValidRotation;

                ResetCarInputAngleY();
                ResetVelocity();
                ResetCameraToPlayer();
                m_wheelsOnGround            = 4;                
                m_invalidPositionTimer      = 0f;

                float airtimePenalization   = TrafficManager.Instance.m_maxPlayerAirTime;
                HUDManager.Instance.GetCurrentObjective().AddTime(airtimePenalization);
            }
        }

        m_prevInputStatus                   = m_currentInputStatus;
        // && binds before ||, so this is a touch with at least one finger, or the left mouse
        // button held.
        m_currentInputStatus                = Input.touchSupported && Input.touchCount > 0 || Input.GetMouseButton(0);
        m_inputIsActive                     = m_currentInputStatus;

        // Any pause, dialog block, BlockInput, camera surprise, failed training or airborne state
        // cancels the press for this step.
        m_inputIsActive                     &= !PauseManager.Instance.IsPaused;
        m_inputIsActive                     &= !DialogPopupManager.Instance.BlockPlayerCarInputFlag;
        m_inputIsActive                     &= !BlockInput;
        m_inputIsActive                     &= m_cameraEventTimer <= 0f;
        m_inputIsActive                     &= !m_trainingFailedFlag;
        m_inputIsActive                     &= m_wheelsOnGround > 0;

        bool normalIterationRequired        = true;
        // Pit steering turns the heading towards a point one unit behind the target car, at most
        // 250 degrees per second. That rate is scaled by speed over MaxSpeed, clamped to 0.5..1.
        // With a 0.02 s step this is 5 degrees, or 2.5 degrees at half top speed or below.
        // Throttle is full, and normal steering and drift handling are skipped.
        if(m_carUserState == CarUserState.DoingPitManeuver)
        {
            if(m_pitManeuverTimer > 0f)
            {
                m_pitManeuverTimer          -= deltaTime;
                if(m_pitManeuverTimer <= 0f)
                {
                    m_pitManeuverTimer      = 0f;
                }
            }

            float maxAngularPerSec          = 250f; // this will be the max angular pit maneuver correction retarget
            float maxAngularInRad           = maxAngularPerSec * Mathf.Deg2Rad * deltaTime;
            float ajustFactor               = Mathf.Clamp(m_currentPlayerSpeed / m_carController.MaxSpeed, 0.5f, 1f);
            float maxAngular                = maxAngularInRad * ajustFactor;

            // Calculate the correct target angle
            TrafficManager.TrafficVehicleInfo vehicle   = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(m_pitManeuverCarId);
            Vector3 targetBackWorldPos      = vehicle.position + vehicle.forward * -1f;
            Vector3 pitManeuverTargetVec    = targetBackWorldPos - transform.position;

            if(maxAngular > 0)
            {
                Vector3 newDir              = Vector3.RotateTowards(transform.forward, pitManeuverTargetVec, maxAngular, 0f);
                m_lastEulerAngleY           = Mathf.Atan2(newDir.x, newDir.z) * Mathf.Rad2Deg;
            }

            m_targetSpeedFactor             = 1f;
            Handbrake                       = 0f;
            m_activeInputY                  = 1f;
            normalIterationRequired         = false;

            // When the timer ends, the boost and speed effect are undone, the target is cleared
            // and the yaw target is aligned with the current heading.
            if (m_pitManeuverTimer == 0f)
            {
                m_speedyFX.SetActive(false);

                m_carUserState              = CarUserState.Normal;
                m_checkPitManeuverTimer     = 0f;
                m_pitManeuverCarId          = -1;
                m_isSuperPit                = false;
                m_carController.BaseTopSpeed   = m_pitManeuverStartSpeed;

                m_lastTargetAngleXZ         = transform.eulerAngles.y;
            }
        }
        else if(m_carUserState == CarUserState.ShotAtPlayerReaction)
        {
            if(m_shotReactionTimer > 0f)
            {
                m_shotReactionTimer         -= deltaTime;
                if(m_shotReactionTimer <= 0f)
                {
                    m_shotReactionTimer     = 0f;
                }
            }

            float normalizedTime            = m_shotReactionTimer / m_shotReactionMaxTime;
            float arcMoveTimer              = 1f - normalizedTime;
            float angularDelta              = m_shotReactionAngle * Mathf.Sin(arcMoveTimer * Mathf.PI) * deltaTime;
            m_lastEulerAngleY               = transform.eulerAngles.y + angularDelta;

            m_targetSpeedFactor             = 1f;
            Handbrake                       = 0f;
            m_activeInputY                  = 1f;
            normalIterationRequired         = false;

            // At the end the VFX is released and the yaw target is aligned with the new heading,
            // so smoothing does not undo the swerve.
            if (m_shotReactionTimer == 0f)
            {
                m_shotAtPlayerVFXInstance.GetComponent<PoolInstanceListener>().ReleaseAfterTime(0.1f, false);
                m_carUserState              = CarUserState.Normal;
                m_lastTargetAngleXZ         = transform.eulerAngles.y;
            }
        }
        else if(m_inputIsActive)
        {
            if(m_noInputEndMission)
            {
                m_activeInputY              = 0f;
                Handbrake                   = 1f;
                return false;
            }

            if (Input.touchSupported && Input.touchCount > 0)
            {
                Touch myTouch               = Input.GetTouch(0);
                mouseX                      = myTouch.position.x;
                mouseY                      = myTouch.position.y;
            }
            else
            {
                mouseX                      = Input.mousePosition.x;
                mouseY                      = Input.mousePosition.y;
            }

            // Only on the first step of a press: a press that starts over UI never steers the car
            // until it is released.
            if(!m_prevInputStatus && m_currentInputStatus)
            {
                m_controllingCar            = !HUDManager.Instance.PointIsOverUI(mouseX, mouseY);
            }

            if(!m_controllingCar)
            {
                return false;
            }

            PixelX                          = mouseX;
            PixelY                          = mouseY;

            // Offset from the touch to the circle centre. Only its length is used further on in
            // this method.
            m_circleInputDirection.x        = CircleCenterX - mouseX;
            m_circleInputDirection.y        = CircleCenterY - mouseY;

            m_circleInputMagnitude          = m_circleInputDirection.magnitude;
            
            // Inside the deadzone the magnitude is 0. Otherwise it is remapped from the min..max
            // limits to 0..1. With limits 10.8 and 486, a press 248.4 px away gives (248.4 - 10.8)
            // / 475.2 = 0.5.
            if(m_circleInputMagnitude < m_circleMinLimit)
            {
                m_circleInputMagnitude      = 0f;
                m_circleInputDirection      = Vector2.zero;
            }
            else
            {
                m_circleInputDirection      /= m_circleInputMagnitude;
                m_circleInputMagnitude      = (m_circleInputMagnitude - m_circleMinLimit) / (m_circleMaxLimit - m_circleMinLimit);
                m_circleInputMagnitude      = Mathf.Clamp01(m_circleInputMagnitude);
            }

            // During a ramming reaction, input strength grows with elapsed time. With 0.25 s of 1
            // s left, it is scaled by 0.75.
            if(m_rammingHitTimer > 0f)
            {
                float restitutionFactor     = 1f - m_rammingHitTimer / m_rammingHitMaxTime;
                m_circleInputMagnitude      *= restitutionFactor;
            }

            mouseX                          = m_circleInputDirection.x * m_circleInputMagnitude;
            mouseY                          = m_circleInputDirection.y * m_circleInputMagnitude;
            
            Handbrake                       = 0f;
            m_activeInputY                  = 1f;

            // Magnitude is scaled by 1.3 and clamped to [m_minSpeedFactor, 1]. A 0.5 drag gives
            // 0.65, and about 0.77 or more gives full speed.
            if(m_useInputSpeed)
            {
                m_targetSpeedFactor         = m_circleInputMagnitude * 1.3f; // speed delay
                m_targetSpeedFactor         = Mathf.Clamp(m_targetSpeedFactor, m_minSpeedFactor, 1f);
            }
            else
            {
                m_targetSpeedFactor         = 1f;
            }
        }
        else if(m_targetSpeedFactor > 0f)
        {
            Handbrake                       = 0f;
            m_activeInputY                  = 1f;
        }
        else
        {
            m_activeInputY                  = 0f;
            Handbrake                       = 1f;
        }

        // The speed factor moves at 1 per second, so 0.02 per 0.02 s step.
        float speedTransitionRate           = 1f;
        m_currentSpeedFactor                = Mathf.MoveTowards(m_currentSpeedFactor, m_targetSpeedFactor, speedTransitionRate * deltaTime);
        
        // Once the factor reaches its target with no press, the target drops to 0. The next step
        // then brakes and the factor falls towards 0.
        if(Mathf.Approximately(m_currentSpeedFactor, m_targetSpeedFactor) && !m_inputIsActive)
        {
            m_targetSpeedFactor             = 0f;
        }

        if(m_wheelsOnGround == 0)
        {
            AbortDriftEffects();
        }

        if(m_forceSlowdownHit)
        {
            m_currentSpeedFactor            *= GetHitSlowdownFactor();
            m_forceSlowdownHit              = false;
        }

        // Accel and brake sounds swap only when Handbrake changes during a running, unpaused
        // mission.
        if(!PauseManager.Instance.IsPaused && !object.ReferenceEquals(MissionHandler.Instance, null) && MissionHandler.Instance.IsMissionRunning() && Handbrake != m_prevHandbreak)
        {
            if(Handbrake == 1f)
            {
                MasterAudio.StopAllOfSound(m_acelerationSFX.name);
                MasterAudio.PlaySound(m_decelerationSFX.name);
            }
            else if(Handbrake == 0f)
            {
                MasterAudio.StopAllOfSound(m_decelerationSFX.name);
                MasterAudio.PlaySound(m_acelerationSFX.name);
            }
        }
        m_prevHandbreak                     = Handbrake;
        m_activeInputHandbrake              = Handbrake;
        m_activeInputX                      = 0f;
        m_lastInputAngleDelta               = 0f;
        // Steering and drift run only in normal driving with at least one wheel down. Otherwise
        // m_lastEulerAngleY keeps the value set above or from an earlier step.
        if(normalIterationRequired && m_wheelsOnGround > 0)
        {
            float deltaGrip                 = GetWheelsGripDelta();
            // With no grip difference, or below 2 speed units, the touch sets the heading. On
            // uneven grip the car instead turns at deltaGrip * speed / 22.22 * 90 degrees per
            // second. A delta of 0.5 at speed 22.22 adds 45 degrees per second, and a positive
            // delta increases yaw.
            if(deltaGrip == 0f || m_currentPlayerSpeed < 2f)
            {
                if(m_circleInputMagnitude > 0f)
                {
                    // The touch is raycast onto the y = 0 plane. The target yaw is the direction
                    // from that ground point to the car.
                    Ray ray = Camera.main.ScreenPointToRay(new Vector3(PixelX, PixelY, 0f));
                    Plane plane = new Plane(Vector3.up, Vector3.zero);

                    float enter = 0.0f;
                    if (plane.Raycast(ray, out enter))
                    {
                        Vector3 hitPoint = ray.GetPoint(enter);
                        Vector3 vector = transform.position - hitPoint;
                        m_lastTargetAngleXZ = Mathf.Atan2(vector.x, vector.z) * Mathf.Rad2Deg;
                    }
                }
            }
            else
            {
                float maxAngularVelocity    = 90f; // approx to maximum angle rotation response for the input controller
                float factor                = m_currentPlayerSpeed / 22.22f;
                m_lastTargetAngleXZ         += deltaGrip * factor * maxAngularVelocity * deltaTime;
            }

            // Eases from the current yaw to the target using SmoothDampAngle, with a smooth time
            // set by handling and grip.
            float currentAngularAnimAngle           = Mathf.SmoothDampAngle(transform.eulerAngles.y, m_lastTargetAngleXZ, ref m_currentAngleSpeed, GetSmoothTimeToReachAngle());

            float angularDeltaYCurrentAnimVsTransform  = Mathf.DeltaAngle(transform.eulerAngles.y, currentAngularAnimAngle);
            m_lastInputAngleDelta           = Mathf.DeltaAngle(currentAngularAnimAngle, m_lastTargetAngleXZ);


            // stuff for drift controll
            bool driftEffects               = false;
            // Converts this step's smoothed yaw change to degrees per second. Drift needs at least
            // 80 degrees per second, a speed factor above 0.85, and no disable-drift surface under
            // either back wheel.
            float angularVelocityYAnimVsTransform   = angularDeltaYCurrentAnimVsTransform / deltaTime;
            if(Mathf.Abs(angularVelocityYAnimVsTransform) >= m_minDriftAngleSpeed && m_currentSpeedFactor > m_minDriftSpeedFactor)
            {
                driftEffects = true;
            }

            driftEffects &= BothBackWheelsEnableDrift();
            if ( driftEffects )
            {
                if(m_driftDustInit)
                {
                    // Dust is spawned only on the first drift step and keeps the instance until
                    // the drift ends.
                    if (!m_driftEffectsActive)
                    {
                        m_dustVFXInstance = MonoSingleton<PoolManager>.Instance.GetInstance(m_dustParticleSystemPrefab);
                        if ( m_dustAnchor != null )
                        {
                            m_dustVFXInstance.transform.SetParent(m_dustAnchor);
                            m_dustVFXInstance.transform.localPosition = Vector3.zero;
                        }
                        else
                        {
                            m_dustVFXInstance.transform.SetParent(transform);
                            m_dustVFXInstance.transform.localPosition = Vector3.back * 2.5f + Vector3.up * 0.5f;
                        }
                        m_dustVFXInstance.transform.localEulerAngles = new Vector3(350f, 180f, 180f);
                    }
                    else
                    {
                        // the effect was previously activated
                    }
                }

                if (m_skidmarkInit)
                {
                    // Intensity is 0 at factor 0.85 and 1 at factor 1, then scaled by 0.8. A
                    // factor of 0.925 gives 0.5 * 0.8 = 0.4.
                    float skidIntensity             = (m_currentSpeedFactor - m_minDriftSpeedFactor) / (1f - m_minDriftSpeedFactor);
                    skidIntensity                   *= m_skidIntensityFactor; // something extra to tune the effect up and down

                    // Marks are laid at ground height, 0.5 units ahead of each rear anchor.
                    Vector3 frontOffset             = transform.forward * 0.5f;
                    Vector3 skidmarkWorldPosLeft    = m_skidmarkObjectLeft.transform.position;
                    skidmarkWorldPosLeft.y          = 0;
                    m_leftSkidLastIndex             = MonoSingleton<SkidmarksManager>.Instance.AddSkidMark(skidmarkWorldPosLeft + frontOffset, Vector3.up, skidIntensity, m_leftSkidLastIndex);
                    Vector3 skidmarkWorldPosRight   = m_skidmarkObjectRight.transform.position;
                    skidmarkWorldPosRight.y         = 0f;
                    m_rightSkidLastIndex            = MonoSingleton<SkidmarksManager>.Instance.AddSkidMark(skidmarkWorldPosRight + frontOffset, Vector3.up, skidIntensity, m_rightSkidLastIndex);
                }

                // The long drift sound starts only on the first drift step, together with the
                // mixer fade.
                if(!m_driftEffectsActive)
                {
                    m_fadeOut = true;
                    m_driftSoundResult = MasterAudio.PlaySound(m_driftSoundLongSFX.name);
                }
            }
            else
            {
                if(m_driftDustInit)
                {    // Destroy
                    // The dust is stopped and set back to play on awake before it is returned to
                    // the pool after its particle duration.
                    if (m_driftEffectsActive)
                    {
                        ParticleSystem particleSystem = m_dustVFXInstance.GetComponent<ParticleSystem>();
                        particleSystem.Stop();
                        particleSystem.playOnAwake = true;
                        m_dustVFXInstance.GetComponent<PoolInstanceListener>().ReleaseAfterTime(Utilities.GetApproxParticlesDuration(particleSystem), false);
                    }
                }

                m_leftSkidLastIndex = -1;
                m_rightSkidLastIndex = -1;

                if (m_driftEffectsActive)
                {
                    if( m_driftSoundResult!= null && m_driftSoundResult.SoundPlayed  )
                    {
                        m_fadeOut = false;
                        m_currentVolume = m_startVolume;
                        MasterAudio.StopAllOfSound(m_driftSoundLongSFX.name);
                    }
                    
                }
            }

            // Edge flags are derived from the previous and current drift state and hold for this
            // step only.
            m_driftBegin                            = false;
            m_driftStopped                          = false;
            if(m_driftEffectsActive && !driftEffects)
            {
                m_driftStopped                      = true;
            }
            if(!m_driftEffectsActive && driftEffects)
            {
                m_driftBegin                        = true;
            }

            m_driftEffectsActive                    = driftEffects;

            // The smoothed yaw becomes the rotation applied in FakeFixedUpdate.
            m_lastEulerAngleY                       = currentAngularAnimAngle;
        }

        return m_inputIsActive;
    }

    /// <summary>
    /// Same teardown as the non-drift branch, used when the car leaves the ground. Setting
    /// m_driftStopped lets CheckDriftEvents still score the drift.
    /// </summary>
    private void AbortDriftEffects()
    {
        if(!m_driftEffectsActive)
        {
            return;
        }

        if(m_driftDustInit)
        {    // destroy children object dust
            ParticleSystem particleSystem = m_dustVFXInstance.GetComponent<ParticleSystem>();
            particleSystem.Stop();
            particleSystem.playOnAwake = true;
            m_dustVFXInstance.GetComponent<PoolInstanceListener>().ReleaseAfterTime(Utilities.GetApproxParticlesDuration(particleSystem), false);
        }

        m_leftSkidLastIndex = -1;
        m_rightSkidLastIndex = -1;

        if (m_driftSoundResult != null && m_driftSoundResult.SoundPlayed)
        {
            m_fadeOut = false;
            m_currentVolume = m_startVolume;
            MasterAudio.StopAllOfSound(m_driftSoundLongSFX.name);
        }

        m_driftStopped                          = true;
        m_driftEffectsActive                    = false;
    }

    /// <summary>
    /// Sets an exposed mixer parameter by name.
    /// </summary>
    public void SetMusicVolume(string name, float volume)
    {
        m_audioMixer.SetFloat(name, volume);
    }

    private float GetInertiaFactor()
    {
        return Mathf.Lerp(m_maxInertiaFactor, m_minInertiaFactor, GetHandlingFactor());
    }

    /// <summary>
    /// Base time is Lerp(0.23, 0.21, handling), plus 0.02 times (1 - average grip). With handling
    /// 0.5 and average grip 0.5: 0.22 + 0.01 = 0.23 s.
    /// </summary>
    private float GetSmoothTimeToReachAngle()
    {
        float smoothTime            = Mathf.Lerp(m_maxSmoothTimeForAngle, m_minSmoothTimeForAngle, GetHandlingFactor());
        float factor                = (m_wheelGripFactor[0] + m_wheelGripFactor[1] + m_wheelGripFactor[2] + m_wheelGripFactor[3]) * 0.25f;
        factor                      = 1f - factor;
        float diffSmoothAvailable   = m_maxSmoothTimeForAngle - m_minSmoothTimeForAngle;
        smoothTime                  += diffSmoothAvailable * factor; 
        return smoothTime;
    }

    private float GetHandlingFactor()
    {
        return m_fakeHandlingFactor;
    }

    public void SetHandlingUpgrade(float newHandlingFactor)
    {
        m_fakeHandlingFactor = newHandlingFactor;
    }

    /// <summary>
    /// Obstacle factor plus upgrade offset, clamped to 0..1.
    /// </summary>
    private float GetHitSlowdownFactor()
    {
        return Mathf.Clamp01(m_forceSlowdownFactor + m_hitSlowdownOffset);
    }

    public void SetAccelerationUpgrade(float newSlowdownOffset)
    {
        m_hitSlowdownOffset = newSlowdownOffset;
    }
    /// <summary>
    /// Applies this step's control to the physics body. It adds ramming impulses or an inertia
    /// correction, sets yaw through MoveRotation and calls Move, then updates the speedometer and
    /// engine pitch.
    /// </summary>
    private void FakeFixedUpdate()
    {
        if(m_carUserState == CarUserState.RammingHitReaction)
        {
            float remainApplyForceTime  = m_rammingHitMaxTime - m_applyForceTime;
            if(remainApplyForceTime < 0f)
            {
                remainApplyForceTime    = 0f;
            }
            // The impulse is applied only while the timer is above max - applyTime. With 1 and
            // 0.25, that is while the timer is above 0.75. At 0.875 the weight is 0.5, so the
            // impulse is the suspect's forward * 4 at the contact offset, and throttle and speed
            // factor become 0.5.
            if(m_rammingHitTimer > remainApplyForceTime)
            {
                float weight                = (m_rammingHitTimer - remainApplyForceTime) / (m_rammingHitMaxTime - remainApplyForceTime);
                float multiplier            = m_suspectHitForceMultiplier * weight;

                m_carController.AddSpecialForce(m_disableForce * multiplier, m_rammingDeltaPoint, ForceMode.Impulse);
                m_currentSpeedFactor        = weight;
                m_activeInputHandbrake      = 0f;
                m_activeInputY              = weight;
            }
            // Keeps the yaw target on the heading the hit produced, so the car does not steer
            // back.
            ResetCarInputAngleY();
        }
        // Pushes sideways against the turn with impulse speed * sin(|yaw error|) * dt * inertia,
        // towards -sign(error) * right. At speed 20, error 30 degrees, dt 0.02 and inertia 3.5,
        // the lateral speed is 10 and the impulse is 0.7.
        if(m_carUserState != CarUserState.RammingHitReaction && m_wheelsOnGround > 0)
        {
            // use inercial circle angular correction to move give a more smoth feeling on changing a large pin yaw angle
            float deltaYAngle               = Mathf.DeltaAngle(transform.eulerAngles.y, m_lastEulerAngleY);
            float inerciaFactor             = GetInertiaFactor();
            if(inerciaFactor > 0f)
            {
                float relativeForwardSpeed      = m_currentPlayerSpeed;

                float lateralVel                = relativeForwardSpeed * Mathf.Sin(Mathf.Abs(deltaYAngle * Mathf.Deg2Rad));
                Vector3 inertialCirclePoint             = transform.right * -Mathf.Sign(deltaYAngle);
                if(!Mathf.Approximately(lateralVel, 0f))
                {
                    inertialCirclePoint                         *= lateralVel;
                    Vector3 inertialCircleCorrForce             = (inertialCirclePoint * Time.fixedDeltaTime) * inerciaFactor;
                    m_carController.AddSpecialForce(inertialCircleCorrForce, Vector3.zero, ForceMode.Impulse);
                }
            }
        }

        if (m_wheelsOnGround > 0)
        {
            // Only yaw is replaced, and the body's pitch and roll are kept. Throttle is passed as
            // both the second and third Move arguments.
            m_rigidBody.MoveRotation(Quaternion.Euler(transform.eulerAngles.x, m_lastEulerAngleY, transform.eulerAngles.z));
            m_carController.Move(m_activeInputX, m_activeInputY, m_activeInputY, m_activeInputHandbrake, m_currentSpeedFactor);
        }
        else
        {
            // Airborne, the car gets a fixed Move call with full second argument and speed factor
            // and no steering or handbrake.
            m_carController.Move(0f, 1f, 0f, 0f, 1f);
        }

        
        MonoSingleton<HUDManager>.Instance.UpdateSpeedometer((int)m_carController.CurrentSpeed, m_carController.Revs);
        MasterAudio.ChangeVariationPitch(m_acelerationSFX.name, true, null, m_carController.Revs);
    }

    private float m_pitchEngine = 1f;
    private float m_pitchCrash = 1f;

    /// <summary>
    /// Spins all wheels by distance travelled: speed 10 for 0.02 s over a 3.14 perimeter is about
    /// 22.9 degrees. Only the front wheels turn towards the remaining yaw delta, clamped to 45
    /// degrees. Each mesh is then placed at the CarController wheel position of its index.
    /// </summary>
    private void UpdateWheels(float deltaTime)
    {
        if(!m_updateWheels)
        {
            return;
        }

        Vector3 eulerWheelAngle         = Vector3.zero;
        float wheelSpeed                = m_currentPlayerSpeed;
        float deltaWheelDist            = wheelSpeed * deltaTime;
        float deltaAngle                = ((deltaWheelDist * 360f) / m_wheelPerimeter);
        m_wheelAngleX                   += deltaAngle;
        m_wheelAngleX                   %= 360f;
        eulerWheelAngle.x               = m_wheelAngleX;

        float normalizedYAngle          = Mathf.Clamp(m_lastInputAngleDelta, -m_maxWheelAngle, m_maxWheelAngle);
        float deltaYAngle               = m_wheelSpeedAngleY * deltaTime;
        m_wheelAngleY                   = Mathf.MoveTowardsAngle(m_wheelAngleY, normalizedYAngle, deltaYAngle);
        eulerWheelAngle.y               = m_wheelAngleY;

        // assign it to wheels
        m_wheelFrontLeft.transform.localEulerAngles     = eulerWheelAngle;
        m_wheelFrontRight.transform.localEulerAngles    = eulerWheelAngle;

        eulerWheelAngle.y                               = 0f;
        m_wheelBackLeft.transform.localEulerAngles      = eulerWheelAngle;
        m_wheelBackRight.transform.localEulerAngles     = eulerWheelAngle;
        
        // move to place
        // WARNING: we move this wheels because the settings in the inspector produce side glitches

        m_wheelFrontLeft.transform.position             = m_carController.GetWheelPosition(1);
        m_wheelFrontRight.transform.position            = m_carController.GetWheelPosition(0);
        m_wheelBackLeft.transform.position              = m_carController.GetWheelPosition(3);
        m_wheelBackRight.transform.position             = m_carController.GetWheelPosition(2);

    }

    /// <summary>
    /// Plays the crash sound during a running mission. A collision with an enabled suspect that is
    /// ramming or attacking, and is neither blocked nor crashed, stops that suspect and marks it
    /// blocked. If the player is in Normal state, it also starts the ramming reaction: velocity is
    /// zeroed, damage is applied and the suspect is pushed back at the averaged contact point.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if(MonoSingleton<MissionHandler>.Instance != null && MonoSingleton<MissionHandler>.Instance.IsMissionRunning())
        {
            MasterAudio.PlaySound(m_crashSFX.name, 1f, m_pitchCrash);
        }

        int layer  = collision.gameObject.layer;
        if(layer == GameConstants.s_LayerNPCAI)
        {
            TrafficGameObject trafficGameObject = collision.gameObject.GetComponent<TrafficGameObject>();
            if(trafficGameObject!= null && trafficGameObject.enabled)
            {
                int vehicleId = trafficGameObject.GetInfoId();
                TrafficManager.TrafficVehicleInfo vehicleInfo = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(vehicleId);
                if(vehicleInfo.type == VehicleType.Suspect)
                {
                    if((vehicleInfo.specialBehaviour == SpecialBehaviour.RammingPlayer || vehicleInfo.specialBehaviour == SpecialBehaviour.AttackPlayer))
                    {
                        if(!vehicleInfo.isBlocked && !vehicleInfo.wasCrashed)
                        {
                            int contactsCount = collision.contacts.Length;
                            if(m_carUserState == CarUserState.Normal)
                            {
                                m_carUserState          = CarUserState.RammingHitReaction;
                                m_rammingHitTimer       = m_rammingHitMaxTime;
                                
                                m_disableForce          = vehicleInfo.forward;

                                m_rammingHitPoint       = Vector3.zero;
                                for (int index = 0; index < contactsCount; ++index)
                                {
                                    m_rammingHitPoint   += collision.contacts[index].point;
                                }
                                m_rammingHitPoint       /= contactsCount;

                                m_rammingDeltaPoint     = m_rammingHitPoint - transform.position;
                                
                                
                                
                                m_rigidBody.velocity    = Vector3.zero;
                                m_healthController.ApplyDamage(vehicleInfo.damageToPlayer);                                

                                trafficGameObject.AddForce(m_rammingHitPoint, vehicleInfo.forward * -0.5f, ForceMode.Impulse);
                            }
                            vehicleInfo.currentSpeed        = 0f;
                            vehicleInfo.specialActionTimer  = 0f;
                            vehicleInfo.stopTimer           = 1.5f;
                            vehicleInfo.isBlocked           = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares grip left minus right on the front axle (1 - 0) and back axle (3 - 2). If the signs
    /// differ, the larger magnitude wins. If they match, or one is zero, they are summed. If both
    /// are zero, it uses (front right - back right) * 4. With front right 0.5 and the others 1,
    /// side = 0.5 and back = 0, so the result is 0.5.
    /// </summary>
    private float GetWheelsGripDelta()
    {
        float sideDeltaGrip     = m_wheelGripFactor[1] - m_wheelGripFactor[0];
        float backDeltaGrip     = m_wheelGripFactor[3] - m_wheelGripFactor[2];
        float deltaGrip;
        if(sideDeltaGrip * backDeltaGrip != 0)
        {
            if(sideDeltaGrip * backDeltaGrip < 0)
            {
                if(Math.Abs(sideDeltaGrip) > Math.Abs(backDeltaGrip))
                {
                    deltaGrip       = sideDeltaGrip;
                }
                else
                {
                    deltaGrip       = backDeltaGrip;
                }
            }
            else
            {
                deltaGrip           = sideDeltaGrip + backDeltaGrip;
            }
        }
        else
        {
            deltaGrip               = sideDeltaGrip + backDeltaGrip;
            if(deltaGrip == 0)
            {
                // side and back check complete
                deltaGrip           = (m_wheelGripFactor[0] - m_wheelGripFactor[2]) * 4;
            }
        }
        return deltaGrip;
    }

    /// <summary>
    /// For each grounded wheel, checks a 0.15 radius sphere at ground height on the grip layer,
    /// including triggers. Only the first collider found is used. A GripInfo there sets the wheel's
    /// grip, drift permission and surface effect. Otherwise, or with the wheel in the air, grip is
    /// reset to 1. The previous effect state is saved first, so CheckGripEffectForWheel can detect
    /// changes.
    /// </summary>
    private void CheckWheelsGrip()
    {
        Vector3 worldWheelPos;
        float wheelCheckRadius                  = 0.15f;
        int layerMask                           = 1 << GameConstants.s_LayerGripInfo;
        for(int wheelIndex = 0; wheelIndex < 4; ++wheelIndex)
        {
            m_wheelGripFactor[wheelIndex]       = 1f;
            m_wheelDisableDrift[wheelIndex]     = false;

            m_wheelGripEffectOldState[wheelIndex]    = m_wheelGripEffectState[wheelIndex];
            m_wheelGripEffectOldPrefab[wheelIndex]   = m_wheelGripEffectPrefab[wheelIndex];
            m_wheelGripEffectState[wheelIndex]       = false;
            m_wheelGripEffectPrefab[wheelIndex]      = null;
            m_wheelGripEffectAngleX[wheelIndex]      = 0f;
            m_wheelGripEffectAngleY[wheelIndex]      = 0f;

            if(!m_carController.IsWheelOnGround(wheelIndex))
            {
                m_carController.SetWheelGrip(wheelIndex, 1f);
            }
            else
            {
                worldWheelPos   = m_carController.GetWheelPosition(wheelIndex);
                worldWheelPos.y = 0;

                Collider[] colliders    = Physics.OverlapSphere(worldWheelPos, wheelCheckRadius, layerMask, QueryTriggerInteraction.Collide);
                if(colliders.Length == 0)
                {
                    m_carController.SetWheelGrip(wheelIndex, 1f);
                }
                else
                {
                    GripInfo gripInfo       = colliders[0].GetComponent<GripInfo>();
                    if(gripInfo == null)
                    {
                        m_carController.SetWheelGrip(wheelIndex, 1f);
                    }
                    else
                    {
                        m_wheelDisableDrift[wheelIndex]             = gripInfo.DisableDriftMarks;
                        m_wheelGripFactor[wheelIndex]               = gripInfo.GripFactor;
                        m_carController.SetWheelGrip(wheelIndex, m_wheelGripFactor[wheelIndex]);

                        // The surface effect is only switched on while the wheel turns faster than
                        // 1 RPM.
                        if (m_carController.GetWheelRPM(wheelIndex) > 1f)
                        {
                            // front wheels use the grip info setting, back wheels always show the effect
                            if (wheelIndex == 0 || wheelIndex == 1)
                            {
                                m_wheelGripEffectState[wheelIndex] = gripInfo.EffectInFrontWheels;
                            }
                            else
                            {
                                m_wheelGripEffectState[wheelIndex] = true;
                            }
                        }


                        m_wheelGripEffectAngleX[wheelIndex]         = gripInfo.EffectAngleX;
                        m_wheelGripEffectAngleY[wheelIndex]         = gripInfo.EffectAngleY;
                        m_wheelGripEffectPrefab[wheelIndex]         = gripInfo.EffectParticleSystemPrefab;
                    }
                }
            }

        }

        // The effect position is each wheel object's local position flattened to y = 0, paired
        // with the grip index of that corner.
        Vector3 wheelLocalOffset = m_wheelBackRight.transform.localPosition;
        wheelLocalOffset.y = 0;
        CheckGripEffectForWheel(2, wheelLocalOffset);

        wheelLocalOffset = m_wheelBackLeft.transform.localPosition;
        wheelLocalOffset.y = 0;
        CheckGripEffectForWheel(3, wheelLocalOffset);

        wheelLocalOffset = m_wheelFrontRight.transform.localPosition;
        wheelLocalOffset.y = 0;
        CheckGripEffectForWheel(0, wheelLocalOffset);

        wheelLocalOffset = m_wheelFrontLeft.transform.localPosition;
        wheelLocalOffset.y = 0;
        CheckGripEffectForWheel(1, wheelLocalOffset);
    }

    /// <summary>
    /// Releases the current effect when the surface prefab changed or the effect switched off. It
    /// creates a new one when an effect is on and was off before or uses a different prefab. A
    /// release is skipped for instances without a ParticleSystem. Left wheels (1 and 3) mirror the
    /// Y angle, so 20 degrees becomes -20.
    /// </summary>
    private void CheckGripEffectForWheel(int wheelIndex, Vector3 localOffset)
    {
        bool releaseEffect = m_wheelGripEffectOldPrefab[wheelIndex] != null &&
                            (m_wheelGripEffectOldPrefab[wheelIndex] != m_wheelGripEffectPrefab[wheelIndex] || (m_wheelGripEffectOldState[wheelIndex] && !m_wheelGripEffectState[wheelIndex]));

        bool createEffect  = m_wheelGripEffectPrefab[wheelIndex] != null &&
                            (m_wheelGripEffectState[wheelIndex] && (!m_wheelGripEffectOldState[wheelIndex] || m_wheelGripEffectOldPrefab[wheelIndex] != m_wheelGripEffectPrefab[wheelIndex]));

        if (releaseEffect && m_gripEffectInstance[wheelIndex] != null)
        {
            // destroy from this instance like a dust particles
            ParticleSystem particleSystem = m_gripEffectInstance[wheelIndex].GetComponent<ParticleSystem>();
            if (particleSystem != null)
            {
                particleSystem.Stop();
                particleSystem.playOnAwake = true;
                m_gripEffectInstance[wheelIndex].GetComponent<PoolInstanceListener>().ReleaseAfterTime(Utilities.GetApproxParticlesDuration(particleSystem), false);
            }
        }
        else
        {
        }

        if (createEffect)
        {
            m_gripEffectInstance[wheelIndex] = PoolSystem.PoolManager.Instance.GetInstance(m_wheelGripEffectPrefab[wheelIndex]);
            m_gripEffectInstance[wheelIndex].transform.SetParent(this.transform);
            m_gripEffectInstance[wheelIndex].transform.localPosition = localOffset;
            float angleX = m_wheelGripEffectAngleX[wheelIndex];
            float angleY = m_wheelGripEffectAngleY[wheelIndex];

            if (angleX != 0f || angleY != 0f)
            {
                bool isRightWheel = wheelIndex == 0 || wheelIndex == 2;
                if (!isRightWheel)
                    angleY = -angleY;

                m_gripEffectInstance[wheelIndex].transform.localEulerAngles = new Vector3(angleX, angleY, 0f);
            }
        }
    }

    /// <summary>
    /// Drift effects need both back wheels (indices 2 and 3) to be off any surface that disables
    /// drift marks.
    /// </summary>
    private bool BothBackWheelsEnableDrift()
    {
        return !m_wheelDisableDrift[2] && !m_wheelDisableDrift[3];
    }
}
