using UnityEngine;

// A behaviour updated by UpdateManager with DoUpdate(deltaTime) each frame while it is enabled.
public abstract class UpdateManagerBehaviour : MonoBehaviour
{
	protected virtual void OnEnable()
	{
		UpdateManager.Register(this);
	}

	protected virtual void OnDisable()
	{
		UpdateManager.Unregister(this);
	}

	public abstract void DoUpdate(float deltaTime);
}
