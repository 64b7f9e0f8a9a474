/// <summary>
/// Menu page base that records a visit under its concrete type's full name each time it is entered,
/// before the base entry logic runs.
/// </summary>
public abstract class VisitCounterMenuPage : AbstractMenuPage
{
	#region Constructor & Destructor

	protected VisitCounterMenuPage()
	{
	}

	#endregion Constructor & Destructor

	#region Event Handlers

	public override void OnEnter()
	{
		PersistentSingletonComponent<MenuPageCountTracker>.InstanceDirect.IncrementVisitCount(GetType().FullName);

		base.OnEnter();
	}

	#endregion Event Handlers
}
