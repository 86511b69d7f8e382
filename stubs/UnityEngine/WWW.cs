// Stand-in for the Unity engine's WWW and WWWForm: real HTTP, GET without data and POST of the
// form's url-encoded fields. The request completes before the constructor returns, so runs that
// step frames are repeatable. Setting: ARCADE_API_URL (e.g. http://127.0.0.1:5080) routes the
// game's web API host to the server stand-in on this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data
		{
			get
			{
				List<string> parts = new List<string>();
				foreach (KeyValuePair<string, string> f in fields) parts.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value));
				return Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}
	}

	public class WWW : IDisposable
	{
		const string ApiHost = "https://api.arcadegame.example";
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

		public string url { get; private set; }
		public string text { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public bool isDone { get; private set; }

		public WWW(string url) : this(url, (byte[])null) { }
		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data) { }
		public WWW(string url, byte[] postData)
		{
			this.url = url;
			string target = url;
			string api = Environment.GetEnvironmentVariable("ARCADE_API_URL");
			if (!string.IsNullOrEmpty(api) && url.StartsWith(ApiHost + "/", StringComparison.OrdinalIgnoreCase))
				target = api.TrimEnd('/') + url.Substring(ApiHost.Length);
			try
			{
				HttpResponseMessage response;
				if (postData == null) response = client.GetAsync(target).GetAwaiter().GetResult();
				else
				{
					ByteArrayContent content = new ByteArrayContent(postData);
					content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					response = client.PostAsync(target, content).GetAwaiter().GetResult();
				}
				bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				text = Encoding.UTF8.GetString(bytes);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				bytes = new byte[0];
				text = "";
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			isDone = true;
		}

		public void Dispose() { }
	}

	/// <summary>Stand-in for the engine's bridge to Android Java classes. Only the device's QR scanner
	/// (com.brinotec.binding.NativeToolkit) exists here: see stubs/NativeToolkit.cs.</summary>
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public T Call<T>(string methodName, params object[] args) { return (T)NativeDevice.Call(className, methodName, args); }
		public void Call(string methodName, params object[] args) { NativeDevice.Call(className, methodName, args); }
		public void Dispose() { }
	}
}
