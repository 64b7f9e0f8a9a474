using TimeManagement;

/// <summary>
/// Activates the boosts the player holds (XP, currency and repair boosts): one is taken from the stock and runs
/// as a BoostTask for a fixed time.
/// </summary>
public class BoostsManager : MonoSingleton<BoostsManager>
{
	private const double c_boostDuration = 3600.0;

	public BoostTask ActivateBoost(EEnhancerItemId boost)
	{
		EnhancerItemStock stock = MonoSingleton<EnhancerItemStock>.Instance;
		if (stock.GetAmount(boost) < 1f)
		{
			return null;
		}
		stock.ConsumeOne(boost.ToString());
		BoostTask task = new BoostTask(boost);
		task.StartTask(new TimeUnit(c_boostDuration));
		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
		return task;
	}
}
