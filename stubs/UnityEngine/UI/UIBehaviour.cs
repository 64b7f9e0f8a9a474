// Stand-in for UnityEngine.EventSystems.UIBehaviour, BaseRaycaster and UnityEngine.UI.GraphicRaycaster (Unity
// engine): the UI components' base (IsActive = isActiveAndEnabled) and raycasters over the stand-in's rect hit test.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}

		public bool IsDestroyed()
		{
			return this == null;
		}
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class GraphicRaycaster : BaseRaycaster
	{
		public enum BlockingObjects
		{
			None = 0,
			TwoD = 1,
			ThreeD = 2,
			All = 3
		}

		private bool m_ignoreReversedGraphics = true;

		private BlockingObjects m_blockingObjects = BlockingObjects.None;

		public bool ignoreReversedGraphics
		{
			get { return m_ignoreReversedGraphics; }
			set { m_ignoreReversedGraphics = value; }
		}

		public BlockingObjects blockingObjects
		{
			get { return m_blockingObjects; }
			set { m_blockingObjects = value; }
		}

		// Appends the hits among the Graphics under this raycaster's object, topmost first.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			if (eventData == null || resultAppendList == null || gameObject == null)
			{
				return;
			}
			UIRaycast.Raycast(eventData.position, transform, this, resultAppendList);
		}
	}
}
