// Stand-in for I2.Loc.ScriptLocalization (Inter Illusion's I2 Localization plug-in).
// The port ships no translations: Get answers from a plain terms table when one has been loaded with
// LoadTerms, else with the term itself, so the key is what shows on screen.
using System;
using System.Collections.Generic;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		private static readonly Dictionary<string, string> s_terms = new Dictionary<string, string>(StringComparer.Ordinal);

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
			string translation;
			if (s_terms.TryGetValue(Term, out translation) && translation != null)
			{
				return translation;
			}
			return Term;
		}

		// Loads a plain term -> translation table (replacing the previous one); null empties it.
		public static void LoadTerms(IDictionary<string, string> terms)
		{
			s_terms.Clear();
			if (terms == null)
			{
				return;
			}
			foreach (KeyValuePair<string, string> pair in terms)
			{
				if (pair.Key != null)
				{
					s_terms[pair.Key] = pair.Value;
				}
			}
		}
	}
}
