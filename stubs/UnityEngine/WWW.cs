// Stand-in for UnityEngine.WWW and WWWForm (Unity is not here): real HTTP GET / form POST, done synchronously in the constructor, seen done from the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	public class WWW
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		byte[] m_bytes = new byte[0];
		string m_error;
		int m_frame = Time.s_frameCount;

		// the reply is there at once, but shows from the next frame on, as a request over the network would
		public bool isDone { get { return Time.s_frameCount > m_frame; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			try
			{
				if (url.StartsWith("file://"))
				{
					m_bytes = File.ReadAllBytes(new Uri(url).LocalPath);
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null)
					request.Content = new FormUrlEncodedContent(form.m_fields);
				using (HttpResponseMessage response = s_client.Send(request))
				{
					MemoryStream ms = new MemoryStream();
					response.Content.ReadAsStream().CopyTo(ms);
					m_bytes = ms.ToArray();
					if (!response.IsSuccessStatusCode)
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			byte[] b = m_bytes;
			if (b.Length >= 24 && b[0] == 137 && b[1] == 80 && b[2] == 78 && b[3] == 71)
				tex.Resize((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
		}
	}
}
