using System.Collections.Generic;

// The game's wrapper over the Swrve analytics SDK.
public class SwrveIntegration : MonoSingleton<SwrveIntegration>
{
	public void SendCustomEvent(string name, Dictionary<string, string> payload = null)
	{
		SwrveComponent.Instance.SDK.NamedEvent(name, payload);
	}
}
