/*
 * Turns this trigger volume into a special capture. When a damaged suspect vehicle enters it and
 * the player's selected patrol vehicle is of the special type, it counts the ending, adds
 * achievement progress and runs ExecuteSurpriseEnding. That method shows the HUD, plays the
 * effects, swaps the idle and active visuals, applies a variant chosen by m_typeSurpriseEnding to
 * the vehicle, then rewards respect, marks the vehicle defeated and starts the surprise camera.
 * The FireHydrant variant instead reacts to the player car, with effects and visuals only.
 */
using UnityEngine;
using CardSystem;
using PoolSystem;
using DarkTonic.MasterAudio;

public class SurpriseEnding : MonoBehaviour
{
    [SerializeField]
    private IdSurpiseEnding m_typeSurpriseEnding;

    [SerializeField]
    private string m_title;

    [SerializeField][Tooltip("If is need it")]
    private GameObject m_soundFX;

    [SerializeField]
    private GameObject m_VFX;

    [SerializeField]
    private GameObject m_ActiveState;

    [SerializeField]
    private GameObject m_IdleState;

    [SerializeField]
    private float m_destroyAfter = 5;

    private void OnDrawGizmos()
    {
        Color c = Color.red;
        c.a = 0.5f;
        Gizmos.color = c;
        Gizmos.DrawCube(transform.position, transform.localScale);
    }

    private void ExecuteSurpriseEnding (int id)
    {
        MonoSingleton<HUDManager>.Instance.ShowSurpriseEndingHUD(m_typeSurpriseEnding);
        // The pooled effect and the 3D sound play only when both m_VFX and m_soundFX are assigned,
        // and the sound is looked up in MasterAudio by the sound object's name.
        if (m_VFX && m_soundFX)
        {
            GameObject effect = PoolManager.Instance.GetInstance(m_VFX);
            effect.transform.position = transform.position;
            effect.SetActive(true);
            effect.GetComponent<PoolInstanceListener>().ReleaseAfterTime(m_destroyAfter, false);
            MasterAudio.PlaySound3DAndForget(m_soundFX.name);
        }
        // The active state is switched on before the tree variant runs, because
        // GetComponentsInChildren without arguments skips inactive objects.
        m_ActiveState.SetActive(true);
        m_IdleState.SetActive(false);

        const string beesOnCarName = "BeesOnCar";

        if (m_typeSurpriseEnding == IdSurpiseEnding.ManureTruck) {
            // The dirt controller is read from this trigger's own object, so without one the
            // manure variant leaves the vehicle unchanged.
            CarDirtController dirtController = GetComponent<CarDirtController>();
            if (dirtController)
            {
                TrafficManager.TrafficVehicleInfo info = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(id);
                Renderer[] renderers = info.vehicleInstance.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i].material.HasProperty(HealthController.s_damagePropertyColorName))
                    {
                        dirtController.ApplyDirt(0.35f, renderers[i].material);
                    }
                }
            }
        }
        else if (m_typeSurpriseEnding == IdSurpiseEnding.CarTransporter) {
            TrafficManager.TrafficVehicleInfo info = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(id);
            GameObject targetVehicle = info.vehicleInstance;

            CarExplodable explodable = targetVehicle.GetComponent<CarExplodable>();
            if (explodable != null)
            {
                explodable.Explode(0.95f);
            }
        }
        else if (m_typeSurpriseEnding == IdSurpiseEnding.tree) {
            TrafficManager.TrafficVehicleInfo info = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(id);
            GameObject targetVehicle = info.vehicleInstance;
            Transform[] transforms = m_ActiveState.GetComponentsInChildren<Transform>();
            for (int i = 0; i < transforms.Length; i++)
            {
                // Each child named BeesOnCar is reparented to the captured vehicle and centred on
                // it, so the bees move with the car instead of staying at the tree.
                if (transforms[i].name == beesOnCarName)
                {
                    transforms[i].parent = targetVehicle.transform;
                    transforms[i].localPosition = Vector3.zero;
                }
            }
        }

        PlayerStatsManager.Instance.ReducePenaltyRespect(MissionHandler.s_playerTransform.position, RespectTypeEarn.SpecialEnding);
        TrafficManager.Instance.VehicleDefeated(id, true);

        // Only a player object carrying CarUserControl gets the surprise camera, aimed at this
        // trigger's position.
        CarUserControl car = MissionHandler.s_playerTransform.GetComponent<CarUserControl>();
        if (car)
        {
            car.StartCameraSurpriseState(transform.position);
        }
    }

    void OnTriggerEnter (Collider other)
    {
        // Only NPC vehicles that carry a TrafficGameObject can end a mission here; anything else
        // on that layer is ignored.
        if (other.gameObject.layer == GameConstants.s_LayerNPCAI) {
            TrafficGameObject tgo = other.gameObject.GetComponent<TrafficGameObject>();
            if (tgo == null)
            {
                return;
            }
            int id = tgo.GetInfoId();
            TrafficManager.TrafficVehicleInfo info = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(id);

            if (info.vehicleHealth <= 0)
            {
                return;
            }

            // The vehicle must be worn down to the threshold. With an initial health of 100 and
            // m_belowHealthPartsPerUnit at 0.3 the threshold is 30, so health 31 returns here and
            // health 30 goes on.
            if(info.vehicleHealth > (int)(info.vehicleInitialHealth * GameManager.Instance.m_belowHealthPartsPerUnit)) {
                return;
            }

            if (info.type == VehicleType.Suspect) {
                // Suspects qualify only while the selected patrol vehicle has the special type;
                // non-suspect traffic passes through with no effect.
                if (!(GameManager.Instance.GetSelectedPatrol().PatrolVehicleInstance.GetDefinition().IsOfType(EVehicleType.eSpecial))) {
                    return;
                }

                MonoSingleton<MissionHandler>.Instance.m_surpriseEndingAmount++;

                MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eCaptureSuspectWithSpecialEnding, 1f);
                ExecuteSurpriseEnding(id);
            }

        } else if (other.gameObject.layer == GameConstants.s_LayerPlayer && m_typeSurpriseEnding == IdSurpiseEnding.FireHydrant) {
            // The hydrant reacts to the player car itself, repeating the effect and the visual
            // swap with no HUD, reward or camera change.
            if (m_VFX && m_soundFX)
            {
                GameObject effect = PoolManager.Instance.GetInstance(m_VFX);
                effect.transform.position = transform.position;
                effect.SetActive(true);
                effect.GetComponent<PoolInstanceListener>().ReleaseAfterTime(m_destroyAfter, false);
                MasterAudio.PlaySound3DAndForget(m_soundFX.name);
            }
            m_ActiveState.SetActive(true);
            m_IdleState.SetActive(false);
        }
    }
}
