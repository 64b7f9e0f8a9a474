// Stand-in for UnityEngine.Texture, Texture2D and Sprite (Unity engine): blank images, nothing is uploaded or
// drawn; missing art is such a blank placeholder.
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D()
		{
		}
	}

	public sealed class Sprite : Object
	{
		public Sprite()
		{
		}
	}
}
