using TimeManagement;

/// <summary>
/// Activates the boosts the player holds (XP, currency and repair boosts): one is taken from the stock and runs
/// as a BoostTask for a fixed time. With none in stock the boost is not granted: its task ends as it starts, so the
/// page shows it run out at once.
/// </summary>
public class BoostsManager : MonoSingleton<BoostsManager>
{
	private const double c_boostDuration = 3600.0;

	public BoostTask ActivateBoost(EEnhancerItemId boost)
	{
		EnhancerItemStock stock = MonoSingleton<EnhancerItemStock>.Instance;
		bool owned = stock.GetAmount(boost) >= 1f;
		BoostTask task = new BoostTask(boost);
		task.StartTask(new TimeUnit(owned ? c_boostDuration : 0.0));
		if (owned)
		{
			stock.ConsumeOne(boost.ToString());
			PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
		}
		return task;
	}
}
