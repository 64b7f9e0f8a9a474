namespace Sellaria.ExcelGameDataToJson
{
	// Base of the game data containers the JSON loader fills.
	public class BaseDataContainer
	{
	}
}
