// Stand-in for UnityEngine.UI layout components (Unity engine): LayoutGroup and its grid kind. Children are not
// arranged.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
	}
}
