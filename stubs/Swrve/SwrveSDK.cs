// Stand-in for the Swrve SDK object (SwrveComponent.SDK, Swrve analytics SDK for Unity): logs each event
// through UnityEngine.Debug.Log, which the host echoes. Nothing is sent anywhere.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class SwrveSDK
{
	// One recorded event: its name and its payload (empty when none).
	public class RecordedEvent
	{
		public string Name;
		public Dictionary<string, string> Payload;

		public override string ToString()
		{
			return Name + " {" + string.Join(", ", Payload.Select(p => p.Key + "=" + p.Value)) + "}";
		}
	}

	// A custom event (for the game's SwrveIntegration wrapper).
	public void NamedEvent(string name, Dictionary<string, string> payload = null)
	{
		Record(name, payload);
	}

	// A Google Play in-app purchase.
	public void IapGooglePlay(string productId, double productPrice, string currency, string purchaseData, string dataSignature)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload["product_id"] = productId;
		payload["price"] = productPrice.ToString(CultureInfo.InvariantCulture);
		payload["currency"] = currency;
		payload["purchase_data"] = purchaseData;
		payload["signature"] = dataSignature;
		Record("iap", payload);
	}

	private static void Record(string name, Dictionary<string, string> payload)
	{
		RecordedEvent recorded = new RecordedEvent
		{
			Name = name,
			Payload = (payload != null) ? new Dictionary<string, string>(payload) : new Dictionary<string, string>()
		};
		UnityEngine.Debug.Log("[Swrve] " + recorded);
	}
}
