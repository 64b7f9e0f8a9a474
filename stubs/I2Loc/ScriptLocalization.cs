// Stand-in for I2.Loc.ScriptLocalization (Inter Illusion's I2 Localization plug-in).
// The port ships no translations: Get answers with the term itself, so the key is what shows on screen.
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get(string Term)
		{
			return Get(Term, true);
		}

		// FixForRTL only matters for right-to-left languages, which the port has none of.
		public static string Get(string Term, bool FixForRTL)
		{
			if (Term == null)
			{
				return string.Empty;
			}
			return Term;
		}
	}
}
