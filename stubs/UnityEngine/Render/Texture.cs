// Stand-in for UnityEngine.Texture, Texture2D and Sprite (Unity engine): images kept as data (size and, for
// Texture2D, a pixel array that SetPixel(s) writes and GetPixel(s) reads back); nothing is uploaded or drawn.
// A blank placeholder (missing art) is an empty 0x0 texture / a sprite without texture.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_width;

		internal int m_height;

		public virtual int width
		{
			get { return m_width; }
			set { m_width = value; }
		}

		public virtual int height
		{
			get { return m_height; }
			set { m_height = value; }
		}
	}

	public sealed class Texture2D : Texture
	{
		private Color[] m_pixels = new Color[0];

		public Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			m_width = Mathf.Max(0, width);
			m_height = Mathf.Max(0, height);
			m_pixels = new Color[m_width * m_height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_width && y < m_height)
			{
				m_pixels[y * m_width + x] = color;
			}
		}

		public Color GetPixel(int x, int y)
		{
			if (m_width == 0 || m_height == 0)
			{
				return new Color(0f, 0f, 0f, 0f);
			}
			x = Mathf.Clamp(x, 0, m_width - 1);
			y = Mathf.Clamp(y, 0, m_height - 1);
			return m_pixels[y * m_width + x];
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null)
			{
				return;
			}
			int n = Mathf.Min(colors.Length, m_pixels.Length);
			for (int i = 0; i < n; i++)
			{
				m_pixels[i] = colors[i];
			}
		}

		public Color[] GetPixels()
		{
			return (Color[])m_pixels.Clone();
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}
	}

	public sealed class Sprite : Object
	{
		private Texture2D m_texture;

		private Rect m_rect;

		private Vector2 m_pivot;

		private float m_pixelsPerUnit = 100f;

		public Sprite()
		{
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.m_texture = texture;
			s.m_rect = rect;
			s.m_pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_pixelsPerUnit = pixelsPerUnit;
			if (texture != null)
			{
				s.name = texture.name;
			}
			return s;
		}

		public Texture2D texture
		{
			get { return m_texture; }
		}

		public Rect rect
		{
			get { return m_rect; }
		}

		/// <summary>In pixels from the rect's bottom-left corner, as Unity's.</summary>
		public Vector2 pivot
		{
			get { return m_pivot; }
		}

		public float pixelsPerUnit
		{
			get { return m_pixelsPerUnit; }
		}
	}
}
