// Stand-in for UnityEngine.GUI (Unity engine, immediate-mode GUI): nothing is drawn and no input reaches it;
// DrawTexture and Label do nothing, Button answers false, TextArea returns the text it was given.
namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleAndCrop = 1,
		ScaleToFit = 2
	}

	public static class GUI
	{
		private static Color s_color = Color.white;

		public static Color color
		{
			get { return s_color; }
			set { s_color = value; }
		}

		public static int depth { get; set; }

		public static void DrawTexture(Rect position, Texture image)
		{
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
		}

		public static void Label(Rect position, string text)
		{
		}

		public static bool Button(Rect position, string text)
		{
			return false;
		}

		public static string TextArea(Rect position, string text)
		{
			return text;
		}
	}
}
