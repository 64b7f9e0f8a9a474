// Stand-in for the DG.Tweening namespace (Demigiant's DOTween plug-in): the game only names the namespace
// in a using directive (TrafficGameObject.cs) and calls nothing, so only an empty DOTween class is here,
// which makes the namespace exist.
namespace DG.Tweening
{
	public static class DOTween
	{
	}
}
