// Stand-in for UnityEngine.WWW (Unity engine, web/file download): there is no network in this port. A
// "file://" URL reads the local file (error null when it exists, else an error string; the bytes are read when
// first asked for); http(s) and any other URL answer at once with an error, without touching the network.
// It is done as soon as it is made, so `yield return www` resumes on the next frame.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private const string NoNetworkError = "no network in this port";

		private readonly string m_url;

		private readonly string m_path;

		private readonly string m_error;

		private byte[] m_bytes;

		private bool m_disposed;

		public WWW(string url)
		{
			m_url = url ?? "";
			if (m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				m_path = LocalPath(m_url);
				if (!File.Exists(m_path))
				{
					m_error = "Couldn't open file " + m_path;
					m_path = null;
				}
			}
			else if (m_url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || m_url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				m_error = NoNetworkError;
			}
			else
			{
				m_error = "Unsupported URL: " + m_url;
			}
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		private static string LocalPath(string url)
		{
			string path = url.Substring("file://".Length);
			try
			{
				path = Uri.UnescapeDataString(path);
			}
			catch (UriFormatException)
			{
			}
			// "file:///C:/x" on Windows leaves "/C:/x".
			if (path.Length > 2 && path[0] == '/' && path[2] == ':')
			{
				path = path.Substring(1);
			}
			return path;
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public string url
		{
			get { return m_url; }
		}

		public bool isDone
		{
			get { return true; }
		}

		public float progress
		{
			get { return 1f; }
		}

		public string error
		{
			get { return m_error; }
		}

		public byte[] bytes
		{
			get
			{
				if (m_bytes == null)
				{
					m_bytes = new byte[0];
					if (m_path != null && !m_disposed)
					{
						try
						{
							m_bytes = File.ReadAllBytes(m_path);
						}
						catch (Exception e)
						{
							Debug.LogWarning("WWW: could not read " + m_path + ": " + e.Message);
						}
					}
				}
				return m_bytes;
			}
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public void Dispose()
		{
			m_disposed = true;
			m_bytes = null;
		}
	}
}
