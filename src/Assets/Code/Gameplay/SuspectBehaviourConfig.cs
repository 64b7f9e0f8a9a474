/*
 * Holds one suspect type's tuning as an asset. PursuitObjective reads it from the prefab, passes
 * the values to TrafficManager when spawning, uses the radii for editor gizmos, and uses the
 * intimidate radius and racer flag to choose the mission subtype.
 */
using System;
using UnityEngine;

public class SuspectBehaviourConfig: ScriptableObject
{
    public float m_escapeRadius;
    /// <summary>
    /// Any non-zero value makes PursuitObjective classify the mission as intimidation.
    /// </summary>
    public float m_intimidateRadius;
    public float m_intimidateTime;
    public float m_stopTime;
    public float m_nearPlayerRadius;
    public float m_maxSpeed;
    public int m_startingHealth;

    public bool m_useUTurn;
    public float m_cooldownUTurn;

    public bool m_useFakeTurn;
    public float m_cooldownFakeTurn;
    
    public bool m_usePlayerRamming;
    public float m_cooldownPlayerRamming;
    
    public bool m_useReverseMove;
    public float m_cooldownReverseMove;

    public bool m_useTurboBoost;
    public float m_cooldownTurboBoost;
    public float m_turboBoostSpeed;
    public float m_turboBoostTime;

    public bool m_useShotAtPlayer;
    public float m_cooldownShotAtPlayer;
    public GameObject m_shotAtPlayerFVX;

    public bool m_useBombAtPlayer;
    public float m_cooldownBombAtPlayer;
    public int m_bombDamage;
    public GameObject m_bombLaunchVFX;
    public GameObject m_bombImpactVFX;

    public bool m_useShotInTheAir;
    public float m_cooldownShotInTheAir;
    public GameObject m_shotInTheAirFVX;

    public bool m_useRunAfterHit;
    public float m_runAfterHitSpeed;

    public bool m_useWeaving;
    public bool m_useRacerBehaviour;

    public int m_damageToPlayer;

    [Range(0, 100)] public int m_startingHealthPercentage = 100;
    public bool m_canDoCrossCountry = true;
    [Range(0.0f, 1.0f)] public float m_crossCountryChance = 0.6f;

    public float m_rankHealthFactor = 1.0f;
    public float m_rankSpeedFactor = 1.0f;
    public float m_rankDamageFactor = 1.0f;
    public float m_rankBombFactor = 1.0f;
    
    /// <summary>
    /// Fallback when a prefab has no config: speed 15 and health 100 at 100 percent, while the
    /// field initializers still give cross-country on at 0.6 chance and rank factors of 1, and
    /// every other field is zero, false or null. Each call creates a new instance.
    /// </summary>
    public static SuspectBehaviourConfig DefaultValue()
    {
        var config = CreateInstance<SuspectBehaviourConfig>();
            
        config.m_maxSpeed = 15.0f;
        config.m_startingHealth = 100;
        config.m_startingHealthPercentage = 100;

        return config;
    }
}
