// Stand-in for Unity's WWW: no network here; file:// URLs are read, any other URL answers at once with an error and a blank texture.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		byte[] data = new byte[0];

		public WWW(string url)
		{
			this.url = url;
			if (url != null && url.StartsWith("file://"))
			{
				try
				{
					data = File.ReadAllBytes(new Uri(url).LocalPath);
				}
				catch (Exception e)
				{
					error = e.Message;
				}
			}
			else
			{
				error = "Couldn't resolve host: no network in the stand-in player";
			}
		}

		public string url { get; }
		public string error { get; }
		public bool isDone => true;
		public byte[] bytes => data;
		public string text => Encoding.UTF8.GetString(data);

		/// <summary>The image of a file URL, or a blank texture.</summary>
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D();
				if (error == null)
				{
					t.LoadImage(data);
				}
				return t;
			}
		}

		public void Dispose()
		{
		}
	}
}
