// Stand-in for UnityEngine.GUI (Unity engine, immediate-mode GUI): nothing is drawn and no input reaches it;
// DrawTexture does nothing, TextArea returns the text it was given.
namespace UnityEngine
{
	public enum ScaleMode
	{
		ScaleAndCrop = 1
	}

	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
		}

		public static string TextArea(Rect position, string text)
		{
			return text;
		}
	}
}
