// The app's Google Play licence key for the billing service. None is made for this build: the key is empty.
public static class GooglePublicKey
{
	public static string GetKey()
	{
		return string.Empty;
	}
}
