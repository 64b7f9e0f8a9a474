namespace CardSystem
{
	// A vehicle is ready for duty unless wrecked.
	public enum EVehicleState
	{
		eOk = 0,
		eWrecked = 1
	}
}
