// Stand-in for Prime31's GoogleIABManager (Google IAB plug-in, global namespace): the static events the game
// subscribes to. The plug-in's answers are queued and raised by a hidden GoogleIABManager object (kept across
// scene loads) on its next Update, as the device's answers come on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	private static GoogleIABManager s_instance;
	private static readonly List<Action> s_pending = new List<Action>();

	internal static void Post(Action answer)
	{
		s_pending.Add(answer);
		if (s_instance == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			s_instance = go.AddComponent<GoogleIABManager>();
		}
	}

	internal static void ClearPending()
	{
		s_pending.Clear();
	}

	private void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	private void Update()
	{
		if (s_pending.Count == 0)
		{
			return;
		}
		// Answers posted while these run wait for the next frame.
		Action[] answers = s_pending.ToArray();
		s_pending.Clear();
		foreach (Action answer in answers)
		{
			answer();
		}
	}

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null)
		{
			billingSupportedEvent();
		}
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
		{
			queryInventorySucceededEvent(purchases, skus);
		}
	}

	internal static void RaiseQueryInventoryFailed(string error)
	{
		if (queryInventoryFailedEvent != null)
		{
			queryInventoryFailedEvent(error);
		}
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null)
		{
			purchaseSucceededEvent(purchase);
		}
	}

	internal static void RaisePurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(error, response);
		}
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null)
		{
			consumePurchaseSucceededEvent(purchase);
		}
	}

	internal static void RaiseConsumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null)
		{
			consumePurchaseFailedEvent(error);
		}
	}
}
