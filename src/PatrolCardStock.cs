/// <summary>
/// Card stock with an empty filter, so every loaded item stays whatever its id.
/// </summary>
public class PatrolCardStock : CardInstanceStock<PatrolCardStock>
{
	protected override void FilterDeprecatedItems()
	{
	}
}
