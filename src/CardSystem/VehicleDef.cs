using System;
using Sellaria.ExcelGameDataToJson;

namespace CardSystem
{
    public enum EVehicleStat
    {
        eTopSpeed,      // in km/h
        eHealth,        // in HP
        eMass,          // in tons
		// either one of the following
        eAcceleration,  // in m/s²
        eCurveRadius,   // in m
        eSlopeAngle,    // in deg
        eAccel = eAcceleration,
        eHandling = eCurveRadius,
        eTorque = eSlopeAngle,
        eDamage,
        eSteerHelper,
    }

    /// <summary>
    /// Definition to be used with versioning.
    /// </summary>
    public class VehicleDef
    {
        public string NameKey;                          // human readable name in singular (plural will be constructed automagically)
        public EVehicleType TypeMask;                   // one of EVehicleType | EVehicleDescription
        public string VehiclePrefabPath;                // path to prefab to spawn in during game
        public string PortraitPrefabPath;               // path to horizontal product presenting portrait prefab
        public string VehicleSelectionSFX;              // vehicle selection SFX to be played on the Motorpool
        public float RepairTimeFactor;                  // time to repair full health in hours (per HP), needed for car healing
        public int[] m_supportedPowerUps;               // Enhancers which this vehicle definition supports
        public float[] VehicleStats = new float[Enum.GetValues(typeof(EVehicleStat)).Length];

        public string GetName()
        {
            return I2.Loc.ScriptLocalization.Get(NameKey);
        }

        public float GetStat(EVehicleStat stat)
        {
            return VehicleStats[(int)stat];
        }

        public string GetBigPortraitPath() { return PortraitPrefabPath + "_big"; }

        public string GetSmallPortraitPath() { return PortraitPrefabPath + "_small"; }

        public bool IsOfType(EVehicleType t)
        {
            return (TypeMask & t) != 0;
        }

        public EVehicleType GetWeight()
        {
            return TypeMask & (EVehicleType.eNormal | EVehicleType.eFast | EVehicleType.eHeavy);
        }
    }
}
