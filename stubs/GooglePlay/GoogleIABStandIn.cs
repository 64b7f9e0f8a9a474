// Test hook of the Prime31 billing stand-in (not part of Prime31's API): only tests call it; the game and
// the host never do, so the game always runs unpaid (every purchase fails as "billing unavailable").
public static class GoogleIABStandIn
{
	private static bool s_isPaid;

	// True once a test called AnswerPaid(true).
	public static bool IsPaid
	{
		get { return s_isPaid; }
	}

	// Tests only: with true, purchaseProduct succeeds with a GooglePurchase for the SKU (no payment is taken)
	// and consumeProduct of it succeeds; with false, back to unpaid.
	public static void AnswerPaid(bool paid)
	{
		s_isPaid = paid;
	}

	// Tests only: unpaid, nothing owned, not bound, no answer waiting.
	public static void Reset()
	{
		s_isPaid = false;
		GoogleIAB.ResetState();
		GoogleIABManager.ClearPending();
	}
}
