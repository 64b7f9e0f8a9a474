// Stand-in for UnityEngine.WWW (Unity engine, web/file download): there is no network in this port. A
// "file://" URL checks the local file (error null when it exists, else an error string); http(s) and any other
// URL answer at once with an error, without touching the network.
// It is done as soon as it is made, so `yield return www` resumes on the next frame.
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private const string NoNetworkError = "no network in this port";

		private readonly string m_error;

		public WWW(string url)
		{
			url = url ?? "";
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = LocalPath(url);
				if (!File.Exists(path))
				{
					m_error = "Couldn't open file " + path;
				}
			}
			else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				m_error = NoNetworkError;
			}
			else
			{
				m_error = "Unsupported URL: " + url;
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

		public bool isDone
		{
			get { return true; }
		}

		public string error
		{
			get { return m_error; }
		}

		public void Dispose()
		{
		}
	}
}
