// A popup the hardware Back closes: the managers keep a stack of them and call OnBack on the top one.
public interface IDismissablePopupHandler
{
	void OnBack();
}
