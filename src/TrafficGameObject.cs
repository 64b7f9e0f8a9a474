/*
 * Runs one pooled traffic vehicle. SetInfoId binds the object to a TrafficManager vehicle record
 * and then sets its layer, HUD health bar, indicator decal and damage tint according to the
 * vehicle type. OnCollisionEnter turns hits from the player or other NPC vehicles into damage and
 * asks TrafficManager to crash the vehicle. A crash that succeeds leads to KillVehicle, and one
 * that fails grants timed invincibility, shown by blinking. DoUpdate counts invincibility down,
 * restores speed after a spike and animates the wheels. The info id is the shared key: while it is
 * -1, collisions and updates do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;
using PoolSystem;

public class TrafficGameObject : UpdateManagerBehaviour
{
    /// <summary>
    /// Scales collision.relativeVelocity in KillVehicle before the impulse is clamped to 200..2500.
    /// For example, a relative speed of 5 gives 500, which passes unchanged.
    /// </summary>
    const float c_collisionAmplifierFactor = 100;
    /// <summary>
    /// Half of one blink cycle in ChangeCarColorCoroutine, so while invincible the car flashes once
    /// every 0.2 seconds.
    /// </summary>
    const float c_blinkTime = 0.1f;

    /// <summary>
    /// Penalty respect added when the player bumps random traffic or escort vehicles, when an
    /// intimidate suspect is hit, and when random traffic is crashed by an NPC-layer wreck. A value
    /// of zero or less turns it off.
    /// </summary>
    [SerializeField]
    private float m_respectLoss = 20;
    /// <summary>
    /// Read only in Start to compute the wheel perimeter. It must be positive for wheel animation
    /// to be enabled.
    /// </summary>
    [SerializeField]
    private float m_wheelDiameter = 1;

    /// <summary>
    /// Index into TrafficManager's vehicle records. It stays -1 until SetInfoId, and every `&gt;=
    /// 0` check uses it to skip collision, update and wheel logic for an unbound object.
    /// </summary>
    int			            m_vehicleInfoID = -1;
 
    private VehicleType                             m_vehicleType;
    /// <summary>
    /// Cast from the record in SetInfoId and null for plain traffic. DoUpdate reads it only for
    /// Suspect and AttackEscort types.
    /// </summary>
    private TrafficManager.SpecialTrafficVehicleInfo m_specialVehicleInfo;


    private Rigidbody		m_rigidBody;
    /// <summary>
    /// Seconds of invincibility left. DoUpdate counts it down, and OnDisable clears it so a reused
    /// object starts vulnerable.
    /// </summary>
    private float			m_invincibleTimer = 0.0f;
    private bool			m_invincible = false;
    private const float		c_armorInvincibleTime = 10.0f;
    /// <summary>
    /// Units of max speed regained per second in DoUpdate until defaultMaxSpeed is back at
    /// spikeOriginalMaxSpeed.
    /// </summary>
    private const float		c_recoverSpeedFactor = 1.0f;

    private TrafficManager.SuspectVehicleInfo m_suspectVehicleInfo;
    /// <summary>
    /// HUD intimidate timer, created in SetInfoId for suspects that must be intimidated. DoUpdate
    /// passes it to ShowMissingTimeIntimidate, and OnDisable hides it.
    /// </summary>
    private GameObject m_timerGameObject;


       /// <summary>
       /// Damage sent to PlayerHitByVehicle when a collision is judged to hurt the player. Zero
       /// skips that call.
       /// </summary>
       [SerializeField]
        private int m_damageToPlayer = 0;
    [SerializeField]
    private GameObject vfxKilledVehicle;
    [SerializeField]
    private Transform hoodTransform;

    [SerializeField]
    private GameObject m_carImpactFX;
    /// <summary>
    /// The first child renderer, found in Start. ChangeCarColorCoroutine writes the damage colour
    /// property on its material.
    /// </summary>
    private Renderer m_carRenderer;
    /// <summary>
    /// Looked up lazily in SetInfoId: the first renderer under the busted object whose material has
    /// the damage colour property. It stays null when no renderer has that property.
    /// </summary>
    private Renderer m_bustedObjectRenderer;
    private float m_powerPitAmount = 0;
    /// <summary>
    /// Pooled wreck effect from ApplyKilledVisual. SetInfoId releases it at once when the object is
    /// reused.
    /// </summary>
    private GameObject m_killedVehicleVFXInstance;

	// Wheels
	[SerializeField]
	private GameObject m_wheelFrontLeft = null;
	[SerializeField]
	private GameObject m_wheelFrontRight = null;
	[SerializeField]
	private GameObject m_wheelBackLeft = null;
	[SerializeField]
	private GameObject m_wheelBackRight = null;
	/// <summary>
	/// Wheel roll in degrees, kept in [0,360) by UpdateWheels and seeded from the front-left
	/// wheel's local X angle in Start.
	/// </summary>
	private float m_wheelAngleX = 0;
    private float m_wheelAngleY = 0;
    /// <summary>
    /// Steering rate limit in degrees per second. Each frame the front wheels turn at most 90 times
    /// deltaTime toward their target.
    /// </summary>
    private float m_wheelSpeedAngleY = 90;
    /// <summary>
    /// Clamp, in degrees either side, on the steering target taken from the yaw buffer.
    /// </summary>
    private float m_maxWheelAngle = 40f;
	private float m_wheelPerimeter = 0;
	/// <summary>
	/// Sum of the frame times stored in the buffer lists. AddAngleToBuffer keeps it at or below
	/// m_bufferMaxTime.
	/// </summary>
	private float m_bufferAcculmulatedTime = 0f;
    private float m_bufferMaxTime = 0.2f;
    /// <summary>
    /// Parallel lists: entry i holds one frame's deltaTime and that frame's yaw change. They are
    /// always added to and trimmed together, so their lengths match.
    /// </summary>
    private List<float> m_bufferTimeList = new List<float>();
    private List<float> m_bufferAngleList = new List<float>();
    /// <summary>
    /// Set in Start only when the diameter is positive and all four wheel objects are assigned.
    /// Otherwise UpdateWheels does nothing.
    /// </summary>
    private bool m_updateWheels = false;

    /// <summary>
    /// Yaw and position from the previous UpdateWheels call, used to measure per-frame turning and
    /// travel.
    /// </summary>
    private float m_vehicleOldAngleY = 0;
    private Vector3 m_vehicleOldPos = Vector3.zero;

    // Mesh
    [SerializeField]
    private GameObject m_meshObject = null;
    [SerializeField]
    private GameObject m_bustedObject = null;
    private float m_sideAngleSpeed = 0;
    private float m_sideAngleZ = 0;

    // Use this for initialization
    void Start()
    {
        // The rigidbody is needed by AddForce, KillVehicle and OnDisable.
        m_rigidBody = GetComponent<Rigidbody>();
        m_carRenderer = GetComponentInChildren<Renderer>();

		// Update wheels
		if (m_wheelDiameter > 0 && m_wheelFrontLeft != null && m_wheelFrontRight != null && m_wheelBackLeft != null && m_wheelBackRight != null)
		{
			// For example, a diameter of 1 gives a perimeter of about 3.14, so 3.14 units of
			// forward travel add 360 degrees of roll.
			m_wheelPerimeter = Mathf.PI * m_wheelDiameter;
			m_wheelAngleX = m_wheelFrontLeft.transform.localEulerAngles.x;
            m_updateWheels = true;
            // Seeds the stored yaw so the first steering delta is measured from the real heading
            // and not from zero.
            m_vehicleOldAngleY = transform.eulerAngles.y;
		}

        // Seeds the stored position so the first UpdateWheels call does not treat the whole
        // distance from the origin as travel.
        m_vehicleOldPos = transform.position;
    }
    /// <summary>
    /// Resets state for a pooled object on the way out: zero velocity, no invincibility, a hidden
    /// intimidate timer and no spiked registration.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        // ReferenceEquals bypasses Unity's overloaded null comparison, so this only tests whether
        // Start ever assigned the field.
        if (!ReferenceEquals(m_rigidBody, null))
        {
            m_rigidBody.velocity = Vector3.zero;
        }
        if (m_invincibleTimer > 0.0f)
        {
            m_invincibleTimer = 0.0f;
            m_invincible = false;
        }
        if(m_timerGameObject != null && m_timerGameObject.activeInHierarchy)
        {
            m_timerGameObject.SetActive(false);
        }

        // Drops the spiked registration so a reused object does not inherit it. The step is
        // skipped when there is no TrafficManager instance.
        if (MonoSingleton<TrafficManager>.Instance != null && MonoSingleton<TrafficManager>.Instance.WasSpiked(m_vehicleInfoID))
        {
            MonoSingleton<TrafficManager>.Instance.UnregisterCarSpiked(m_vehicleInfoID);
        }
    }

    public int GetInfoId()
    {
        return m_vehicleInfoID;
    }

    /// <summary>
    /// Binds this object to record `id`. It caches the type and typed records, builds or reuses HUD
    /// elements per type, resets damage tints and releases leftover wreck effects. For Suspect
    /// records the cast to SuspectVehicleInfo must succeed, because its fields are read straight
    /// away.
    /// </summary>
    public virtual void SetInfoId(int id)
    {
        m_vehicleInfoID = id;

        var info = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(id);
        m_vehicleType = info.type;
        m_specialVehicleInfo = info as TrafficManager.SpecialTrafficVehicleInfo;

        m_suspectVehicleInfo = info as TrafficManager.SuspectVehicleInfo;

        // Only suspects flagged mustBeIntimidated get a HUD timer object.
        if(m_vehicleType == VehicleType.Suspect && m_suspectVehicleInfo.mustBeIntimidated)
        {
            m_timerGameObject = HUDManager.Instance.InstanciateNewIntimidateTimer();
        }

        // Enable mesh and disable busted object
        if (m_meshObject != null)
        {
            m_meshObject.SetActive(true);

            if (m_bustedObject != null)
            {
                m_bustedObject.SetActive(false);
                // The renderer search runs once per object. Later bindings reuse the cached
                // renderer.
                if(m_bustedObjectRenderer == null)
                {
                    var bustedRenderers = m_bustedObject.GetComponentsInChildren<Renderer>(true);
                    foreach(var r in bustedRenderers)
                    {
                        if (r.material.HasProperty(HealthController.s_damagePropertyColorName))
                        {
                            m_bustedObjectRenderer = r;
                            break;
                        }
                    }
                }
                if(m_bustedObjectRenderer != null)
                    m_bustedObjectRenderer.material.SetColor(HealthController.s_damagePropertyColorName, new Color(0.0f, 0.0f, 0.0f, 1.0f));
            }
        }

        if (m_vehicleType == VehicleType.Suspect)
        {
            var suspectVehicleInfo = info as TrafficManager.SuspectVehicleInfo;
            gameObject.layer = GameConstants.s_LayerNPCAI;

            // A null decal means this record's HUD has not been built yet. The first binding
            // creates the bar and decal and subscribes to OnDefeated. Later bindings only show the
            // existing bar.
            if (ReferenceEquals(suspectVehicleInfo.indicatorDecalInstance, null))
            {
                if (suspectVehicleInfo.mustBeIntimidated)
                {
                    // Intimidate suspects use the intimidate bar and decal prefabs, and pursuit
                    // suspects use the pursuit ones.
                    suspectVehicleInfo.m_healthBarInstance = Instantiate(MonoSingleton<TrafficManager>.Instance.m_intimidateHealthBarPrefab);
                    SetHUDGraphics(suspectVehicleInfo, MonoSingleton<TrafficManager>.Instance.m_intimidateDecalPrefab);

                    // Scale
                    if (suspectVehicleInfo.indicatorDecalInstance != null)
                    {
                        Transform ringSmall = suspectVehicleInfo.indicatorDecalInstance.transform.Find("RingSmall");
                        // Worked example: intimidateRadSqrMag 16 gives a scale of 2, and 81 gives
                        // 3.
                        ringSmall.localScale = Vector3.one * Mathf.Pow(suspectVehicleInfo.intimidateRadSqrMag, 0.25f); // Radius increases with the square of the intimidate radius. The ^1/4 is because radius to area and area to square magnitud are both square each.
                    }
                }
                else
                {
                    suspectVehicleInfo.m_healthBarInstance = Instantiate(MonoSingleton<TrafficManager>.Instance.m_pursuitHealthBarPrefab);
                    SetHUDGraphics(suspectVehicleInfo, MonoSingleton<TrafficManager>.Instance.m_suspectIndicatorDecalPrefab);
                }

                HUDManager.Instance.RegisterSuspect(id);
                // PlayBustedFX runs when this suspect is defeated. It is subscribed only on the
                // first binding of the record.
                suspectVehicleInfo.OnDefeated += PlayBustedFX;
            }
            else
            {
                suspectVehicleInfo.m_healthBarInstance.SetActive(true);
            }

            // Refreshes the bar fill and intimidate area for the record's current state, including
            // on reuse.
            suspectVehicleInfo.UpdateHealthBar();
            suspectVehicleInfo.UpdateIntimidateArea(false);

            // Restores the intact model if an earlier life left this vehicle exploded.
            var explodable = GetComponent<CarExplodable>();
            if(explodable != null)
            {
                explodable.UnExplode();
            }

            // The first binding records the renderer's shader, and later bindings put it back,
            // undoing any shader swap made during an earlier life.
            if (suspectVehicleInfo.initialShader == null)
            {
                suspectVehicleInfo.initialShader = suspectVehicleInfo.vehicleInstance.GetComponentInChildren<Renderer>().material.shader;
            }
            else
            {
                suspectVehicleInfo.vehicleInstance.GetComponentInChildren<Renderer>().material.shader = suspectVehicleInfo.initialShader;
            }
        }
        else if (m_vehicleType == VehicleType.EscortMe)
        {
            var escortInfo = info as TrafficManager.EscortVehicleInfo;

            gameObject.layer = GameConstants.s_LayerNPCAI;

            // Escort vehicles get their HUD on the first binding. On later bindings the bar is
            // hidden until a hit shows it.
            if (ReferenceEquals(escortInfo.indicatorDecalInstance, null))
            {
                escortInfo.m_healthBarInstance = Instantiate(MonoSingleton<TrafficManager>.Instance.m_escortHealthBarPrefab);
                SetHUDGraphics(escortInfo, MonoSingleton<TrafficManager>.Instance.m_escortIndicatorDecalPrefab);
            }
            else
            {
                escortInfo.m_healthBarInstance.SetActive(false);
            }

            escortInfo.OnDefeated += PlayBustedFX;
            escortInfo.UpdateHealthBar();
        }
        else if (m_vehicleType == VehicleType.AttackEscort)
            {
            var escortInfo = info as TrafficManager.EscortAttackerVehicleInfo;

            gameObject.layer = GameConstants.s_LayerNPCAI;

            if (ReferenceEquals(escortInfo.indicatorDecalInstance, null))
            {
                escortInfo.m_healthBarInstance = Instantiate(MonoSingleton<TrafficManager>.Instance.m_pursuitHealthBarPrefab);
                SetHUDGraphics(escortInfo, MonoSingleton<TrafficManager>.Instance.m_attackerIndicatorDecalPrefab);
            }
            else
            {
                escortInfo.m_healthBarInstance.SetActive(false);
            }

            escortInfo.UpdateHealthBar();
            escortInfo.OnDefeated += PlayBustedFX;
            // Attackers are registered with the HUD as suspects, like pursuit suspects.
            HUDManager.Instance.RegisterSuspect(id);
        }
        else
            gameObject.layer = GameConstants.s_LayerNPC;

        // Clears the damage tint on the record's vehicle instance, when its material has that
        // property.
        var mat = info.vehicleInstance.GetComponentInChildren<Renderer>().material;
        if (mat.HasProperty(HealthController.s_damagePropertyColorName))
            mat.SetColor(HealthController.s_damagePropertyColorName, new Color(0.0f, 0.0f, 0.0f, 1.0f));

        // Returns any wreck effect left over from an earlier kill to the pool right away.
        if(m_killedVehicleVFXInstance != null)
        {
            m_killedVehicleVFXInstance.GetComponent<PoolInstanceListener>().ReleaseAfterTime(0.0f);
            m_killedVehicleVFXInstance = null;
        }
    }

    /// <summary>
    /// OnDefeated handler. A special ending skips the mesh swap, and index is not used here.
    /// </summary>
    void PlayBustedFX(bool specialEnding, int index)
    {
        if (specialEnding)
            return;

        PlayBustedFX();
    }

    /// <summary>
    /// Swaps the intact mesh for the busted one. When m_bustedObject is set, m_meshObject must be
    /// set too.
    /// </summary>
    void PlayBustedFX()
    {
        if(m_bustedObject != null)
        {
            m_bustedObject.SetActive(true);
            m_meshObject.SetActive(false);
        }
    }

    /// <summary>
    /// Parents the health bar under the HUD container with its local layout kept, hides it, and
    /// takes the fill Image from its second child. The decal is created only when
    /// PlayerWinsInGoalTarget is false, and is placed 0.1 above the vehicle origin with no
    /// rotation.
    /// </summary>
    void SetHUDGraphics(TrafficManager.SpecialTrafficVehicleInfo vehicleInfo, GameObject indicatorPrefab)
    {
        vehicleInfo.m_healthBarInstance.transform.SetParent(HUDManager.Instance.m_healthBarsContainer, false);
        vehicleInfo.m_healthBarInstance.SetActive(false);

        // The bar prefab must have at least two children, with an Image on the second.
        vehicleInfo.m_healthBarImage = vehicleInfo.m_healthBarInstance.transform.GetChild(1).GetComponent<Image>();

        if (!MonoSingleton<TrafficManager>.Instance.PlayerWinsInGoalTarget)
        {
            vehicleInfo.indicatorDecalInstance = Instantiate(indicatorPrefab);
            vehicleInfo.indicatorDecalInstance.transform.SetParent(vehicleInfo.vehicleInstance.transform);
            vehicleInfo.indicatorDecalInstance.transform.localPosition = new Vector3(0, 0.1f, 0);
            vehicleInfo.indicatorDecalInstance.transform.localRotation = Quaternion.identity;
        }
    }

	/// <summary>
	/// The impact effect plays for any player hit, even when this component is disabled or unbound.
	/// Damage logic runs only when enabled, bound and not yet crashed. Branches fill crashVehicle,
	/// crashDamage and velocity for a single CrashVehicle call at the end. The pit maneuver is the
	/// exception and calls CrashVehicle itself.
	/// </summary>
	void OnCollisionEnter( Collision collision )
	{
        // Sound
        if(collision.gameObject.layer == GameConstants.s_LayerPlayer)
        {
            // Pooled impact effect placed at the first contact point and returned after 3 seconds.
            GameObject carImpactSFXInstance = PoolManager.Instance.GetInstance(m_carImpactFX);
            carImpactSFXInstance.transform.position = collision.contacts[0].point;
            carImpactSFXInstance.GetComponent<PoolInstanceListener>().ReleaseAfterTime(3.0f);
        }

        if (enabled)
        {
            if (m_vehicleInfoID >= 0)
            {
                // Crash vehicle
                if(!MonoSingleton<TrafficManager>.Instance.IsVehicleCrashed( m_vehicleInfoID ))
                {
                    // Set by the branches below and used together in the final crash step.
                    bool crashVehicle = false;
                    int crashDamage = 0;
                    Vector3 velocity = Vector3.zero;
                    
                    int layer = collision.gameObject.layer;
                    if (layer == GameConstants.s_LayerPlayer)
                    {
                        var vehicleInfo = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(m_vehicleInfoID);

                        // If the robot can hit the player, don't make any damage.
                        if(vehicleInfo.specialBehaviour == SpecialBehaviour.RammingPlayer || vehicleInfo.specialBehaviour == SpecialBehaviour.AttackPlayer)
                        {
                            return;
                        }

                        // With no RammingController on the player, the hit does no damage at all.
                        RammingController rammingController = collision.gameObject.GetComponentInChildren<RammingController>();
                        if (rammingController == null)
                            return;

                        // A pit hit needs a non-training suspect, a player doing the maneuver, and
                        // a suspect not already in PitManeuverHit. A suspect still in that state
                        // therefore takes normal collision handling instead.
                        bool isPitManeuver = m_vehicleType == VehicleType.Suspect && !vehicleInfo.isTrainingVehicle && MonoSingleton<TrafficManager>.Instance.IsPlayerDoingPitManeuver() && (vehicleInfo.specialBehaviour != SpecialBehaviour.PitManeuverHit);
                        if (isPitManeuver)
                        {
                            int playerPitManeuverDamage = MonoSingleton<TrafficManager>.Instance.GetPlayerPitManeuverDamage();
                            // A true result is treated as a finished vehicle and leads to
                            // KillVehicle. False puts the suspect into PitManeuverHit with
                            // invincibility.
                            bool executed = MonoSingleton<TrafficManager>.Instance.CrashVehicle( m_vehicleInfoID, playerPitManeuverDamage, Vector3.zero );
                            if(vehicleInfo.type != VehicleType.RandomTraffic)
                            {
                                var specialVehicleInfo = vehicleInfo as TrafficManager.SpecialTrafficVehicleInfo;
                                specialVehicleInfo.m_healthBarInstance.SetActive(true);
                                // Shows the bar for 2 seconds after the hit, then hides it again.
                                StartCoroutine(DeactivateHealthBar(specialVehicleInfo.m_healthBarInstance, 2));
                            }
                            if (!executed)
                            {
                                MonoSingleton<TrafficManager>.Instance.StartSpecialBehaviour(SpecialBehaviour.PitManeuverHit, vehicleInfo);
                                MakeInvincible(MonoSingleton<TrafficManager>.Instance.m_invincibleTime);

                                TrafficManager.SuspectVehicleInfo suspectVehicleInfo = vehicleInfo as TrafficManager.SuspectVehicleInfo;
                                if (suspectVehicleInfo.mustBeIntimidated)
                                {
                                    HitIntimidateSuspect(vehicleInfo, suspectVehicleInfo);
                                }
                            }
                            else
                            {
                                MonoSingleton<TrafficManager>.Instance.PlayerPitManeuverHit(transform.position);

                                if (m_vehicleType == VehicleType.Suspect || m_vehicleType == VehicleType.AttackEscort)
                                {
                                    BlinkColor(true);
                                }

                                KillVehicle(collision);
                            }
                        }
                        else
                        {
                            // Invincible vehicles and the player's escort ignore ordinary player
                            // contact.
                            if (m_invincible || vehicleInfo.type == VehicleType.EscortMe)
                                return;

                            velocity = rammingController.GetVelocity();
                            // Removes this vehicle's own forward motion from the player's
                            // velocity. For example, a player at (0,0,20) and this car at 15
                            // facing +z leave (0,0,5), with a square magnitude of 25.
                            Vector3 velocityProjected = velocity - vehicleInfo.currentSpeed * transform.forward;
                            float velocityProjectedSqrMag = velocityProjected.sqrMagnitude;

                            float damageFactor;
                            if (vehicleInfo.type == VehicleType.RandomTraffic)
                            {
                                float minSpeedRandomTraffic = MonoSingleton<TrafficManager>.Instance.m_minSpeedHitNormalTraffic;
                                // Random traffic takes all or nothing. With a minimum of 10, the
                                // square magnitude must reach 100.
                                damageFactor = velocityProjectedSqrMag >= minSpeedRandomTraffic * minSpeedRandomTraffic ? 1 : 0;
                            }
                            else
                            {
                                float minSpeedSpecialTraffic = MonoSingleton<TrafficManager>.Instance.m_minSpeedHitSpecialTraffic;
                                // Special vehicles scale linearly below the threshold. With a
                                // square magnitude of 25 and a minimum of 10, the factor is 5/10 =
                                // 0.5.
                                damageFactor = velocityProjectedSqrMag >= minSpeedSpecialTraffic * minSpeedSpecialTraffic ? 1 : Mathf.Sqrt(velocityProjectedSqrMag) / minSpeedSpecialTraffic;
                            }

                            if (damageFactor > 0)
                            {
                                var collisionTransform = collision.gameObject.transform;
                                // These are points 2 units ahead of and behind the player, taken
                                // relative to this car, and points half of modelSize.z ahead of
                                // and behind this car, taken relative to the player.
                                Vector3 fromCarToMyFront = (collisionTransform.position + collisionTransform.forward * 2.0f) - transform.position;
                                Vector3 fromCarToMyBack = (collisionTransform.position - collisionTransform.forward * 2.0f) - transform.position;
                                Vector3 fromMyFrontToMyBack = (transform.position + transform.forward * vehicleInfo.modelSize.z * 0.5f) - collisionTransform.position;
                                Vector3 fromMyBackToMyFront = (transform.position - transform.forward * vehicleInfo.modelSize.z * 0.5f) - collisionTransform.position;

                                float angleThreshold = 30;
                                // frontalFrontal means the player faces one end of this car within
                                // 30 degrees. frontalSide means this car faces a point just ahead
                                // of or behind the player within 30 degrees.
                                bool frontalFrontal = Vector3.Angle(collisionTransform.forward, fromMyFrontToMyBack) < angleThreshold || Vector3.Angle(collisionTransform.forward, fromMyBackToMyFront) < angleThreshold;
                                bool frontalSide = Vector3.Angle(transform.forward, fromCarToMyFront) < angleThreshold || Vector3.Angle(transform.forward, fromCarToMyBack) < angleThreshold;

                                float mySpeed = velocity.magnitude;
                                float otherSpeed = vehicleInfo.currentSpeed;

                                // The player is hurt when this car drives into them or the contact
                                // is glancing, and this car moves above 0.5. This car is hurt when
                                // the player drives at its end or the contact is glancing, and the
                                // player moves above 0.5. A glancing hit can do both.
                                bool applyDamageToPlayer = (frontalSide && otherSpeed > 0.5f) || (!frontalSide && !frontalFrontal && otherSpeed > 0.5f);
                                bool applyDamageToSelf = (frontalFrontal && mySpeed > 0.5f) || (!frontalSide && !frontalFrontal && mySpeed > 0.5f);

                                // For example, a factor of 0.5 with base damage 30 gives 15. A
                                // factor of 0.02 truncates to 0, so this car takes no damage.
                                int damage = (int)(damageFactor * rammingController.GetBaseDamage());
                                if (damage <= 0)
                                    applyDamageToSelf = false;

                                
                                if(applyDamageToPlayer)
                                {
                                    if (m_damageToPlayer > 0)
                                        MonoSingleton<TrafficManager>.Instance.PlayerHitByVehicle( m_damageToPlayer );
                                    // When only the player is hurt, this vehicle turns invincible
                                    // so the same contact does not keep hitting.
                                    if (!applyDamageToSelf)
                                    {
                                        MonoSingleton<TrafficManager>.Instance.DoPlayerHitEffect();
                                        MakeInvincible(MonoSingleton<TrafficManager>.Instance.m_invincibleTime);
                                    }
                                }
                                if (applyDamageToSelf)
                                {
                                    crashVehicle = true;
                                    crashDamage = damage;
                                    if (vehicleInfo.type != VehicleType.RandomTraffic)
                                    {
                                        var specialVehicleInfo = vehicleInfo as TrafficManager.SpecialTrafficVehicleInfo;
                                        specialVehicleInfo.m_healthBarInstance.SetActive(true);
                                        StartCoroutine(DeactivateHealthBar(specialVehicleInfo.m_healthBarInstance, 2));
                                    }

                                    // Bumping attackers and ordinary suspects reduces penalty
                                    // respect. Bumping random traffic or escorts adds it.
                                    if (m_vehicleType == VehicleType.AttackEscort)
                                    {
                                        MonoSingleton<PlayerStatsManager>.Instance.ReducePenaltyRespect(vehicleInfo.position, RespectTypeEarn.Bump);
                                    }
                                    else if(m_vehicleType == VehicleType.Suspect)
                                    {
                                        TrafficManager.SuspectVehicleInfo suspectVehicleInfo = vehicleInfo as TrafficManager.SuspectVehicleInfo;
                                        if (suspectVehicleInfo.mustBeIntimidated)
                                        {
                                            HitIntimidateSuspect(vehicleInfo, suspectVehicleInfo);
                                        }
                                        else if(!MonoSingleton<TrafficManager>.Instance.PlayerWinsInGoalTarget)
                                        {
                                            MonoSingleton<PlayerStatsManager>.Instance.ReducePenaltyRespect(vehicleInfo.position, RespectTypeEarn.Bump);
                                        }
                                    }
                                    else if (m_vehicleType == VehicleType.RandomTraffic || m_vehicleType == VehicleType.EscortMe)
                                    {
                                        if (m_respectLoss > 0)
                                        {
                                            MonoSingleton<PlayerStatsManager>.Instance.AddPenaltyRespect(m_respectLoss, transform.position);
                                        }
                                    }

                                    MonoSingleton<TrafficManager>.Instance.DoPlayerHitEffect();
                                }
                            }
                        }
                    }
                    else if (layer == GameConstants.s_LayerNPC || layer == GameConstants.s_LayerNPCAI)
                    {
                        // Between NPC vehicles, only random traffic and the escort react. Other
                        // types ignore the contact.
                        if (m_invincible)
                            return;

                        if (m_vehicleType == VehicleType.RandomTraffic)
                        {
                            TrafficGameObject trafficObject = collision.gameObject.GetComponent<TrafficGameObject>();
                            if (trafficObject == null)
                                return;

                            int otherVehicleInfoId = trafficObject.GetInfoId();
                            if (otherVehicleInfoId < 0)
                                return;

                            var otherVehicleInfo = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(otherVehicleInfoId);

                            // Random traffic touched by an already crashed vehicle crashes too,
                            // with 100 damage and no carried velocity.
                            if (otherVehicleInfo.wasCrashed)
                            {
                                crashVehicle = true;
                                crashDamage = 100;
                                velocity = Vector3.zero;
                                // If the one who crashed me was the player, remove extra loss
                                if (layer == GameConstants.s_LayerNPC && m_respectLoss > 0)
                                {
                                    MonoSingleton<PlayerStatsManager>.Instance.AddPenaltyRespect(m_respectLoss, transform.position);
                                }
                            }
                                
                        }
                        else if (m_vehicleType == VehicleType.EscortMe)
                        {
                            TrafficGameObject collidedGameObject = collision.gameObject.GetComponent<TrafficGameObject>();
                            if (collidedGameObject == null)
                                return;

                            int otherVehicleInfoId = collidedGameObject.GetInfoId();
                            if (otherVehicleInfoId < 0)
                                return;

                            CardSystem.VehicleInstance patrolVehicle = GameManager.Instance.GetSelectedPatrol().PatrolVehicleInstance;
                            var otherVehicleInfo = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(otherVehicleInfoId);

                            // An attacker can damage the escort only when the selected patrol
                            // vehicle is not undercover.
                            if (otherVehicleInfo.type == VehicleType.AttackEscort && !patrolVehicle.GetDefinition().IsOfType(CardSystem.EVehicleType.eUndercover))
                            {
                                var escortAttacker = otherVehicleInfo as TrafficManager.EscortAttackerVehicleInfo;
                                // The attacker must be off cooldown, moving faster than 1 and
                                // inside its attack radius. Resetting stopTimer and setting
                                // isBlocked stops repeat hits on the next contacts.
                                if (escortAttacker.stopTimer <= 0 && escortAttacker.currentSpeed > 1 && escortAttacker.inAttackRadius)
                                {
                                    crashVehicle = true;
                                    crashDamage = escortAttacker.hitEscortDamage;
                                    velocity = escortAttacker.forward * escortAttacker.currentSpeed;
                                    escortAttacker.stopTimer = escortAttacker.hitEscortStopTime;
                                    escortAttacker.isBlocked = true;
                                    
                                    // Apply forces to escort to make it bounce and bursh away
                                    AddForce(transform.position, escortAttacker.forward * 5, ForceMode.VelocityChange);
                                    // The escort is pushed along the attacker's heading at 5, and
                                    // the attacker is pushed back at 2, both as instant velocity
                                    // changes.
                                    collidedGameObject.AddForce(escortAttacker.position, escortAttacker.forward * -2, ForceMode.VelocityChange);
                                }
                            }
                        }
                    }

                    if (crashVehicle)
                    {
                        // True blinks the vehicle and wrecks it. False grants invincibility with
                        // blinking.
                        if(MonoSingleton<TrafficManager>.Instance.CrashVehicle( m_vehicleInfoID, crashDamage, velocity ))
                        {
                            if (m_vehicleType == VehicleType.Suspect || m_vehicleType == VehicleType.AttackEscort)
                            {
                                BlinkColor(true);
                            }
                            KillVehicle(collision);
                        }
                        else
                        {
                            MakeInvincible(MonoSingleton<TrafficManager>.Instance.m_invincibleTime);
                        }
                    }
                }
            }
        }
	}

    /// <summary>
    /// Refills the intimidate timer only while it is still running, so a timer that has reached
    /// zero stays expired. It can also queue a training popup, and it adds the penalty respect at
    /// this vehicle's position.
    /// </summary>
    void HitIntimidateSuspect (TrafficManager.TrafficVehicleInfo myInfo, TrafficManager.SuspectVehicleInfo suspect)
    {
        if (suspect.intimidateTimeLeft > 0)
        {
            suspect.intimidateTimeLeft = suspect.intimidateTime;
            if (MonoSingleton<MissionHandler>.Instance.IntimidateTrainingPopup != DialogPopupType.None)
                DialogPopupManager.Instance.AddPopup((int)MonoSingleton<MissionHandler>.Instance.IntimidateTrainingPopup);
        }
        if (m_respectLoss > 0)
        {
            MonoSingleton<PlayerStatsManager>.Instance.AddPenaltyRespect(m_respectLoss, myInfo.position);
        }
    }

    /// <summary>
    /// The kill path flashes once for c_blinkTime, then sets a different tint that stays on the car
    /// and the busted mesh. The other path alternates tints every c_blinkTime while m_invincible is
    /// set. It ends on the zero tint at the first check after DoUpdate clears the flag.
    /// </summary>
    IEnumerator ChangeCarColorCoroutine(bool Killed)
    {
        Material mat = m_carRenderer.material;

        if (Killed)
        {
            mat.SetColor(HealthController.s_damagePropertyColorName, new Color(0.3f, 0.3f, 0.3f, 1.0f));
            yield return new WaitForSeconds(c_blinkTime);
            mat.SetColor(HealthController.s_damagePropertyColorName, new Color(-0.15f, -0.15f, -0.15f, 1.0f));
            if (m_bustedObjectRenderer != null)
            {
                m_bustedObjectRenderer.material.SetColor(HealthController.s_damagePropertyColorName, new Color(-0.15f, -0.15f, -0.15f, 1.0f));
            }
        }
        else
        {
            while (m_invincible)
            {
                mat.SetColor(HealthController.s_damagePropertyColorName, new Color(0.3f, 0.3f, 0.3f, 1.0f));
                yield return new WaitForSeconds(c_blinkTime);
                mat.SetColor(HealthController.s_damagePropertyColorName, new Color(0.0f, 0.0f, 0.0f, 1.0f));
                yield return new WaitForSeconds(c_blinkTime);
            }
        }
    }

    /// <summary>
    /// Starts ChangeCarColorCoroutine. The non-kill loop ends on its own once invincibility runs
    /// out.
    /// </summary>
    public void BlinkColor(bool Killed)
    {
        StartCoroutine(ChangeCarColorCoroutine(Killed));
    }

    /// <summary>
    /// Hides the given bar after waitTime seconds. Callers here pass 2.
    /// </summary>
    IEnumerator DeactivateHealthBar(GameObject barInstance, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        barInstance.SetActive(false);
    }

    /// <summary>
    /// Applies force at a world position. Start must already have cached the rigidbody.
    /// </summary>
    public void AddForce(Vector3 position, Vector3 force, ForceMode forceMode)
    {
        m_rigidBody.AddForceAtPosition(force, position, forceMode);
    }

    /// <summary>
    /// Scales the relative velocity by 100 and clamps the result to 200..2500. A speed of 1 gives
    /// 100, raised to 200, and a speed of 30 gives 3000, cut to 2500. Zero relative velocity
    /// applies no impulse. The body is then freed, made heavy and given gravity so the wreck
    /// tumbles.
    /// </summary>
    private void KillVehicle( Collision collision )
	{
		Vector3 impulse = collision.relativeVelocity * c_collisionAmplifierFactor;

		float forceModule		= impulse.magnitude;
		float minModuleThreshold = 200.0f;
		float maxModuleThreshold = 2500.0f;
		if ( forceModule > 0 && forceModule < minModuleThreshold )
		{
			impulse *= (minModuleThreshold / forceModule);
		}
		else if ( forceModule > maxModuleThreshold )
		{
			impulse *= (maxModuleThreshold / forceModule);
        }

		if ( forceModule > 0.0f )
		{
			AddForce(collision.contacts[0].point, impulse, ForceMode.Impulse);
        }
        m_rigidBody.constraints = RigidbodyConstraints.None;
        m_rigidBody.mass = 2500.0f;
        m_rigidBody.useGravity = true;
        
        if(vfxKilledVehicle != null)
        {
            ApplyKilledVisual();
        }
    }

    public void ApplyKilledVisual()
    {
        // Pooled wreck effect parented to the hood when one is set, otherwise to the root, at
        // local zero. It is stored so SetInfoId can release it on reuse.
        GameObject instance = PoolManager.Instance.GetInstance(vfxKilledVehicle);
        m_killedVehicleVFXInstance = instance;
        if (hoodTransform != null)
            instance.transform.SetParent(hoodTransform);
        else
            instance.transform.SetParent(transform);
        instance.transform.localPosition = Vector3.zero;
    }

    private void MakeInvincible(float time)
    {
        // A new call replaces any remaining time instead of adding to it.
        m_invincibleTimer   = time;
        m_invincible        = true;

        // Blinking starts after the flag is set, because the blink loop only runs while
        // m_invincible is true.
        BlinkColor(false);
    }
    #region STATIC
    /// <summary>
    /// Instance the button from the prefab
    /// </summary>
    public static GameObject CreateButton(GameObject prefab, UnityEngine.Events.UnityAction onClick, float stock = -1.0f)
    {
        GameObject respectButton = GameObject.Instantiate(prefab);
        // Assigning transform.parent directly keeps the button's world position.
        respectButton.transform.parent = HUDManager.Instance.m_respectPoolContainer;

        Button theButton = respectButton.GetComponent<Button>();
        theButton.onClick.AddListener(onClick);
        // The default stock of -1 leaves the label untouched.
        if (stock >= 0.0f)
        {
            UpdateLabel(respectButton, stock);
        }

        return respectButton;
    }

    public static void UpdateLabel(GameObject button, float value)
    {
        // Searches inactive children too, so a hidden label still gets updated.
        Text theLabel = button.GetComponentInChildren<Text>(true);
        theLabel.text = value.ToString();
    }
    #endregion


    public override void DoUpdate(float deltaTime)
    {
        // Update Invincibility
        if ( m_invincibleTimer > 0.0f )
		{
			m_invincibleTimer -= deltaTime;
			if ( m_invincibleTimer <= 0.0f )
			{
				m_invincibleTimer = 0.0f;
				m_invincible = false;
            }
        }

		if( m_vehicleInfoID >= 0 )
		{
			if( m_vehicleType == VehicleType.AttackEscort || m_vehicleType == VehicleType.Suspect)
			{
                // Spike recovery example: default 10, original 15 and a factor of 1 take 5
                // seconds. maxSpeed follows every tick, and the vehicle is unregistered as spiked
                // once fully recovered.
                if(m_specialVehicleInfo.defaultMaxSpeed < m_specialVehicleInfo.spikeOriginalMaxSpeed)
                {
                    m_specialVehicleInfo.defaultMaxSpeed = Mathf.Min( m_specialVehicleInfo.defaultMaxSpeed + deltaTime * c_recoverSpeedFactor, m_specialVehicleInfo.spikeOriginalMaxSpeed );
                    m_specialVehicleInfo.maxSpeed = m_specialVehicleInfo.defaultMaxSpeed;
                    if(m_specialVehicleInfo.defaultMaxSpeed >= m_specialVehicleInfo.spikeOriginalMaxSpeed)
                    {
                        MonoSingleton<TrafficManager>.Instance.UnregisterCarSpiked( m_vehicleInfoID );
                    }
                }
                // Only suspects with an intimidate time show the countdown above the vehicle.
                if (m_vehicleType == VehicleType.Suspect && m_suspectVehicleInfo.intimidateTime > 0)
                {
                    MonoSingleton<HUDManager>.Instance.ShowMissingTimeIntimidate(m_suspectVehicleInfo.intimidateTimeLeft, transform, m_timerGameObject);
                }
            }
        }

        // Update wheels
        UpdateWheels(deltaTime);
    }

    /// <summary>
    /// Roll comes from the forward-projected travel since the last frame. Moving 1.57 units with a
    /// perimeter of 3.14 adds 180 degrees. Steering follows the yaw change buffered over about 0.2
    /// seconds.
    /// </summary>
    void UpdateWheels (float deltaTime)
	{
        if(m_updateWheels && m_vehicleInfoID >= 0)
        {
            Vector3 eulerVector = Vector3.zero;
            // X Angle
            // Get offset from past position
            float perimeterLength;
            Vector3 newPosition = transform.position;
            Vector3 forward = transform.forward;
            Vector3 driveOffset = newPosition - m_vehicleOldPos;
            driveOffset = Vector3.Project(driveOffset, forward);
            perimeterLength = driveOffset.magnitude;
            m_vehicleOldPos = newPosition;

            float additiveAngle = perimeterLength * 360 / m_wheelPerimeter;
            m_wheelAngleX += additiveAngle;
            m_wheelAngleX %= 360;
            eulerVector.x = m_wheelAngleX;

            // y angle
            // Angle Buffer
            float newAngleY = transform.eulerAngles.y;
            // DeltaAngle gives the shortest signed difference, so going from 350 to 10 counts as
            // +20, not -340.
            float deltaAngle = Mathf.DeltaAngle(m_vehicleOldAngleY, newAngleY);
            m_vehicleOldAngleY = newAngleY;
            AddAngleToBuffer(deltaAngle, deltaTime);
            // The steering target is the total yaw change over the buffer window, clamped to ±40.
            // Turning at 100 degrees per second across 0.2 seconds gives 20.
            float bufferAcumulated = GetBufferAccumulatedAngle();
            bufferAcumulated = Mathf.Clamp(bufferAcumulated, -m_maxWheelAngle, m_maxWheelAngle);

            float maxRotation = m_wheelSpeedAngleY * deltaTime;
            // MoveTowardsAngle limits the front wheel steer to m_wheelSpeedAngleY degrees per
            // second.
            m_wheelAngleY = Mathf.MoveTowardsAngle(m_wheelAngleY, bufferAcumulated, maxRotation);
            eulerVector.y = m_wheelAngleY;

            // Angles
            m_wheelFrontLeft.transform.localEulerAngles = eulerVector;
            m_wheelFrontRight.transform.localEulerAngles = eulerVector;

            // Rear wheels keep the roll but never steer.
            eulerVector.y = 0;
            m_wheelBackLeft.transform.localEulerAngles = eulerVector;
            m_wheelBackRight.transform.localEulerAngles = eulerVector;
        }
	}

	/// <summary>
	/// Appends one frame, then drops the oldest frames while the total time is over
	/// m_bufferMaxTime. A single frame longer than that limit empties both lists, so the next
	/// accumulated angle is 0.
	/// </summary>
	void AddAngleToBuffer(float angleDegrees, float deltaTime)
	{
		m_bufferTimeList.Add( deltaTime );
		m_bufferAcculmulatedTime += deltaTime;

		m_bufferAngleList.Add( angleDegrees );

		while( m_bufferAcculmulatedTime > m_bufferMaxTime )
		{
			m_bufferAcculmulatedTime -= m_bufferTimeList[ 0 ];
			m_bufferTimeList.RemoveAt( 0 );
			m_bufferAngleList.RemoveAt( 0 );
		}
	}

	/// <summary>
	/// Sums the buffered yaw changes and rebuilds the time total from the list, which clears the
	/// float drift left by repeated subtraction. An empty buffer returns 0.
	/// </summary>
	float GetBufferAccumulatedAngle()
	{
		float ret = 0;
		int listSize = m_bufferAngleList.Count;
		if( listSize > 0 && m_bufferAcculmulatedTime > 0 )
		{
			m_bufferAcculmulatedTime = 0;
			for( int i = 0; i < listSize; ++i )
			{
				ret += m_bufferAngleList[ i ];
				m_bufferAcculmulatedTime += m_bufferTimeList[ i ];
			}
		}
		return ret;
	}

	void UpdateMesh( float targetAngle, float deltaTime )
	{
    }

    /// <summary>
    /// Requires this object to be a SuspectTrafficGameObject, since its behaviour config and
    /// timings are read directly. Each handled type plays a 3D sound that follows the vehicle and
    /// spawns a pooled effect with its own time, offset and angles. Other types do nothing.
    /// </summary>
    public void EnableShotFX( SpecialBehaviour type)
    {
        SuspectTrafficGameObject SuspectObject = this as SuspectTrafficGameObject;
        SuspectBehaviourConfig suspectBehavior = SuspectObject.m_suspectBehavior;

        switch (type)
        {
            case SpecialBehaviour.ShotAtPlayer:
                MasterAudio.PlaySound3DFollowTransform("Suspect_Gunshots", transform);
                SetShootVFX(suspectBehavior.m_shotAtPlayerFVX, SuspectObject.m_shotAtPlayerTime, SuspectObject.m_shotAtPlayerOffset, SuspectObject.m_shotAtPlayerAngles);
                break;
            case SpecialBehaviour.BombAtPlayer:
                MasterAudio.PlaySound3DFollowTransform("Suspect_Granade", transform);
                SetShootVFX(suspectBehavior.m_bombLaunchVFX, SuspectObject.m_bombLaunchTime, SuspectObject.m_bombLaunchOffset, SuspectObject.m_bombLaunchAngles);
                break;
            case SpecialBehaviour.ShotInTheAir:
                MasterAudio.PlaySound3DFollowTransform("Suspect_Gunshots", transform);
                SetShootVFX(suspectBehavior.m_shotInTheAirFVX, SuspectObject.m_shotInTheAirTime, SuspectObject.m_shotInTheAirOffset, SuspectObject.m_shotInTheAirAngles);
                break;

            // default case never managed
            default:
                break;
        }
    }

    private void SetShootVFX(GameObject fvx, float time, Vector3 offsetPos, Vector3 eulerAngles)
    {
        GameObject vfx = PoolManager.Instance.GetInstance(fvx);

        // Matching world rotations before parenting leaves the local rotation at identity, so the
        // Euler offset below is applied relative to the vehicle.
        vfx.transform.rotation = this.gameObject.transform.rotation;
        vfx.transform.SetParent(this.gameObject.transform);
        vfx.transform.localPosition = offsetPos;
        vfx.transform.localRotation *= Quaternion.Euler(eulerAngles);

        // The effect goes back to the pool after the given time.
        vfx.GetComponent<PoolInstanceListener>().ReleaseAfterTime(time);
    }
}
