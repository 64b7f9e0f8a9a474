using System;

namespace CardSystem
{
	// An owned instance of a card definition (kept in the save).
	[Serializable]
	public abstract class CardInstance
	{
	}
}
