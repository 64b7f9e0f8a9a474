/*
 * Persists game state to a single file under Unity's persistent data path, and reports SaveData as
 * its attribute type. SetupSaveSystem registers two static holder types and a fixed set of
 * singleton instances, then calls Load, starts the time manager and raises OnSetupFinished.
 * Subscribers are therefore notified only after Load has returned.
 */
using System;
using System.IO;
using UnityEngine;

public class SaveDataManager : PersistenceFileMgr<SaveDataManager>
{
    public delegate void SetupFinishedHandler();

    /// <summary>
    /// Starts with a slash because it is appended directly to the directory path.
    /// </summary>
    private const string c_saveFileName = "/Save.dat";

    private string m_saveFileNamePath;

    public event SetupFinishedHandler OnSetupFinished;

    protected override string GetPersistenceFilePath()
    {
        // Built on first use and cached for later calls.
        if (m_saveFileNamePath == null)
        {
            m_saveFileNamePath = Application.persistentDataPath + c_saveFileName;
        }
        return m_saveFileNamePath;
    }

    public override Type GetAttributeType()
    {
        return typeof(SaveData);
    }

    public void SetupSaveSystem()
    {
        // These two are registered by Type; the rest are passed as instances.
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterStaticDataHolder(typeof(CGManager));
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterStaticDataHolder(typeof(DriveMissionManager));
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(MonoSingleton<EnhancerItemStock>.Instance);
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(PersistentSingletonComponent<MenuPageCountTracker>.InstanceLazy);
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(MonoSingleton<PlayerStatsManager>.Instance);
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(MonoSingleton<PatrolCardStock>.Instance);
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(MonoSingleton<PopupDisplayManager>.Instance);
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(PersistentSingletonComponent<RosterManager>.InstanceLazy);
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(PersistentSingletonComponent<TaskManagement.TaskManager>.InstanceLazy);
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(PersistentSingletonComponent<TimeManagement.TimeMgr>.InstanceLazy);
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(MonoSingleton<GameManager>.Instance);
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(MonoSingleton<AudioManager>.Instance);
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(MonoSingleton<AchievementManager>.Instance);
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.RegisterDataHolder(MonoSingleton<DailyRewardsManager>.Instance);
        // Load runs only after every holder above is registered; the time scale is reset and
        // timing started only after it.
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Load();
        PersistentSingletonComponent<TimeManagement.TimeMgr>.InstanceDirect.m_timeScale = 1f;
        PersistentSingletonComponent<TimeManagement.TimeMgr>.InstanceDirect.StartTiming();
        // Handlers subscribed after this call do not get this notification; a null event means no
        // handlers are subscribed.
        if (this.OnSetupFinished != null)
        {
            this.OnSetupFinished();
        }
    }

    public void DeleteSaveFile()
    {
        // Removes only the file and leaves registered in-memory values untouched; File.Delete
        // raises no error when the file does not exist.
        File.Delete(GetPersistenceFilePath());
    }
}
