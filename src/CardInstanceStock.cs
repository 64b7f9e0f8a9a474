/// <summary>
/// Lets a stock be addressed by card definition. Each overload reads the definition's ID and
/// forwards to the matching ItemStock method, so amounts, clamping and saving behave as they do for
/// a raw ID.
/// </summary>
public abstract class CardInstanceStock<T> : ItemStock<T> where T : CardInstanceStock<T>
{
	public void Add( CardSystem.CardDefinition cardDef, float addAmount )
	{
		Add( cardDef.ID, addAmount );
	}

	public float GetAmount( CardSystem.CardDefinition cardDef )
	{
		return GetAmount( cardDef.ID );
	}
	
	public void SetAmount( CardSystem.CardDefinition cardDef, float newAmount )
	{
		SetAmount( cardDef.ID, newAmount );
	}

	public void ConsumeOne( CardSystem.CardDefinition cardDef )
	{
		ConsumeOne( cardDef.ID );
	}

	public void Collect( CardSystem.CardDefinition cardDef, float amount )
	{
		Collect( cardDef.ID, amount );
	}
}
