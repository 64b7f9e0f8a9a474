/*
 * Holds layer names, tag names and item keys as constants, and after Init the resolved layer
 * indices and a list of first-time mission keys. Init must run before any code compares
 * GameObject.layer against the s_Layer fields, as DestructableObject does. Until then every index
 * field holds 0 and s_FTUEMissionsIDs is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameConstants
{
    /// <summary>
    /// These strings must match the layer names set in the Unity project exactly;
    /// LayerMask.NameToLayer returns -1 for an unknown name, and that index never equals a real
    /// object's layer.
    /// </summary>
    public const string c_LayerNamePlayer          = "Player";
    public const string c_LayerNameNPC             = "NPC";
    public const string c_LayerNameRagdoll         = "Ragdoll";
    public const string c_LayerNameNPCAI           = "NPC AI";
    public const string c_LayerNameDefault         = "Default";
    public const string c_LayerNameFloor           = "Floor";
    public const string c_LayerNameSurpriseEnd     = "SurpriseEndingTrigger";
    

    public const string c_LayerParkedNPC           = "ParkedNPC";
    public const string c_LayerPlayerDead          = "PlayerDead";
    public const string c_LayerSuspectDead         = "SuspectDead";
    public const string c_LayerGripInfo            = "GripInfo";
    public const string c_LayerGoalElement         = "GoalElement";
    public const string c_LayerMoveToGoalElement   = "MoveToGoalElement";
    public const string c_LayerNearMiss            = "NearMiss";

    /// <summary>
    /// Tag names are used as raw strings; Init resolves none of them.
    /// </summary>
    public const string c_TagBlockTraffic       = "BlockTraffic";
    public const string c_TagBlockTrafficHalf   = "BlockTrafficHalf";
    public const string c_TagCheckPoint         = "CheckPoint";

    public static int s_LayerPlayer;
    public static int s_LayerNPC;
    public static int s_LayerRagdoll;
    public static int s_LayerNPCAI;
    public static int s_LayerDefault;
    public static int s_LayerFloor;
    public static int s_LayerSurpriseEnd;

    public static int s_LayerParkedNPC;
    public static int s_LayerPlayerDead;
    public static int s_LayerSuspectDead;

    public static int s_LayerGripInfo;
    public static int s_LayerGoalElement;
    public static int s_LayerMoveToGoalElement;
    public static int s_LayerNearMiss;

    public static List<string>  s_FTUEMissionsIDs;

    /// <summary>
    /// Item keys are used as plain strings, so their prefixes are part of the key and must be kept
    /// exactly as written.
    /// </summary>
    public const string c_keyPowerUpHelicopter		= "PPU_Helicopter";
    public const string c_keyPowerUpPitManeuver		= "APU_PIT";
    public const string c_keyPowerUpSpikes			= "APU_Spike";
    public const string c_keyPowerUpTrafficLights	= "PPU_TrafficLight";
    public const string c_keyPowerUpGoldWatch		= "APU_GoldWatch";
    public const string c_keyPowerUpHonorArmor		= "APU_HonorArmor";
    public const string c_keyPowerUpCleanupCrew		= "PPU_Cleanup";

    /// <summary>
    /// Resolves each layer name to its index once, so per-collision checks compare ints instead of
    /// looking up names.
    /// </summary>
    private static void InitLayersValues()
    {
        s_LayerPlayer = LayerMask.NameToLayer(c_LayerNamePlayer);
        s_LayerNPC = LayerMask.NameToLayer(c_LayerNameNPC);
        s_LayerRagdoll = LayerMask.NameToLayer(c_LayerNameRagdoll);
        s_LayerNPCAI = LayerMask.NameToLayer(c_LayerNameNPCAI);
        s_LayerDefault = LayerMask.NameToLayer(c_LayerNameDefault);
        s_LayerFloor = LayerMask.NameToLayer(c_LayerNameFloor);
        s_LayerSurpriseEnd = LayerMask.NameToLayer(c_LayerNameSurpriseEnd);

        s_LayerParkedNPC= LayerMask.NameToLayer(c_LayerParkedNPC);
        s_LayerPlayerDead= LayerMask.NameToLayer(c_LayerPlayerDead);
        s_LayerSuspectDead= LayerMask.NameToLayer(c_LayerSuspectDead);

        s_LayerGripInfo = LayerMask.NameToLayer(c_LayerGripInfo);
        s_LayerGoalElement = LayerMask.NameToLayer(c_LayerGoalElement);
        s_LayerMoveToGoalElement = LayerMask.NameToLayer(c_LayerMoveToGoalElement);
        s_LayerNearMiss = LayerMask.NameToLayer(c_LayerNearMiss);
    }

    public static void Init()
    {
        InitLayersValues();

        // Creates a fresh list on each call, so calling Init again replaces the previous list
        // rather than appending duplicates. It holds five keys, built from arguments 0 and 25
        // through 29.
        s_FTUEMissionsIDs = new List<string>();
        s_FTUEMissionsIDs.Add(DriveMissionConfig.GetLocKeyBase(0, 25));
        s_FTUEMissionsIDs.Add(DriveMissionConfig.GetLocKeyBase(0, 26));
        s_FTUEMissionsIDs.Add(DriveMissionConfig.GetLocKeyBase(0, 27));
        s_FTUEMissionsIDs.Add(DriveMissionConfig.GetLocKeyBase(0, 28));
        s_FTUEMissionsIDs.Add(DriveMissionConfig.GetLocKeyBase(0, 29));
    }
}
