/*
 * Enhancer stock keyed by EEnhancerItemId names. Each typed overload turns the id into its enum
 * name and calls the string-keyed ItemStock method. On load, only saved items whose id matches an
 * enum name are kept. ConsumeOne and Buy also report to SwrveEventsManager.
 */
using System;

public class EnhancerItemStock : ItemStock<EnhancerItemStock>
{
	protected override void FilterDeprecatedItems()
	{
		string[] acceptedIds = Enum.GetNames(typeof(EEnhancerItemId));
		FilterDeprecatedItems(acceptedIds);
	}
	
	/// <summary>
	/// An int that matches no member becomes its digits as text, so the item is stored under that
	/// text and dropped by the next load's filtering.
	/// </summary>
	public void Add( int id, float newAmount )
	{
		Add( (EEnhancerItemId)id, newAmount);
	}
	
	public void Add( EEnhancerItemId enhancerItemId, float newAmount )
	{
		Add( enhancerItemId.ToString(), newAmount);
	}

	public float GetAmount( EEnhancerItemId enhancerItemId  )
	{
		return GetAmount( enhancerItemId.ToString() );
	}

	public void SetAmount( EEnhancerItemId enhancerItemId, float newAmount )
	{
		SetAmount( enhancerItemId.ToString(), newAmount );
	}

	/// <summary>
	/// The powerup counter goes up even when no stock item exists for the id.
	/// </summary>
	public void ConsumeOne( EEnhancerItemId enhancerItemId )
	{
		ConsumeOne( enhancerItemId.ToString() );
		MonoSingleton<SwrveEventsManager>.Instance.IncreasePowerupCounter(enhancerItemId);
	}

	public void Collect( EEnhancerItemId enhancerItemId, float amount )
	{
		Collect( enhancerItemId.ToString(), amount );
	}

	/// <summary>
	/// Adds through the singleton instance. The event gets the amount truncated to an int and the
	/// store price for powerupKey, and fromStore chooses Store over BedScreen.
	/// </summary>
	public void Buy ( EEnhancerItemId powerupID, string powerupKey, float amount, bool fromStore )
	{
		MonoSingleton<EnhancerItemStock>.Instance.Add( powerupID, amount );

		SwrveEventsManager.EPurchasePlace purchasePlace = fromStore ? 
											SwrveEventsManager.EPurchasePlace.Store : 
											SwrveEventsManager.EPurchasePlace.BedScreen;
		MonoSingleton<SwrveEventsManager>.Instance.PowerupObtainedDirectlyEvent( powerupID, (int)amount, (int)StoreManager.GetPrice( powerupKey ), purchasePlace);
	}

	/// <summary>
	/// Grants 10 of each of the seven listed powerups through the singleton.
	/// </summary>
	public static void buyPowerups() 
	{
		MonoSingleton<EnhancerItemStock>.Instance.Add( EEnhancerItemId.PuInCallHelicopter,  10f);
		MonoSingleton<EnhancerItemStock>.Instance.Add( EEnhancerItemId.PuInCallPITManeuver, 10f);
		MonoSingleton<EnhancerItemStock>.Instance.Add( EEnhancerItemId.PuInCallSpikeSticks,  10f);
		MonoSingleton<EnhancerItemStock>.Instance.Add( EEnhancerItemId.PuInCallTrafficLightHack, 10f);

		MonoSingleton<EnhancerItemStock>.Instance.Add( EEnhancerItemId.PuPreCallGoldWatch, 10f);
		MonoSingleton<EnhancerItemStock>.Instance.Add( EEnhancerItemId.PuPreCleanUpCrew, 10f);
		MonoSingleton<EnhancerItemStock>.Instance.Add( EEnhancerItemId.PuPreHonorArmour, 10f);
	}

}
