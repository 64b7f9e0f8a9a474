// Constants shared by the saved data: the currency slot of the SW currency (0 = W, 2 = stars, 3 = T).
public static class SaveDataConstants
{
	public const int SW_ID = 1;
}
