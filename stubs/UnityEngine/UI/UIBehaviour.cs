// Stand-in for UnityEngine.EventSystems.UIBehaviour, BaseRaycaster and UnityEngine.UI.GraphicRaycaster (Unity
// engine): the UI components' base (IsActive = isActiveAndEnabled) and the raycaster components, empty (the
// EventSystem hit-tests the UI itself, see UIRaycast).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class GraphicRaycaster : BaseRaycaster
	{
	}
}
