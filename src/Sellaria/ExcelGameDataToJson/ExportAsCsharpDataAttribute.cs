using System;

namespace Sellaria.ExcelGameDataToJson
{
	// Marks a container field exported from a sheet of the game data workbook: the sheet's Name and its Key column.
	[AttributeUsage(AttributeTargets.Field)]
	public class ExportAsCsharpDataAttribute : Attribute
	{
		public string Key { get; set; }

		public string Name { get; set; }
	}
}
