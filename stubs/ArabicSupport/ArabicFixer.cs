// Stand-in for the ArabicSupport namespace (the "Arabic Support for Unity" plug-in): the game only names the
// namespace in a using directive (src/TrafficManager.cs) and calls nothing, so only an empty
// ArabicFixer class is here, which makes the namespace exist.
namespace ArabicSupport
{
	public static class ArabicFixer
	{
	}
}
