// Stand-in for the Unity engine: WWW and WWWForm over real HTTP (HttpClient), and blank asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	// The request runs as a Task; isDone turns true when the reply (or the failure) has arrived.
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] data = new byte[0];
		string errorText;
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Fetch(url, postData, headers));
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public string error { get { return done ? errorText : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }
		public string text
		{
			get {
				string s = Encoding.UTF8.GetString(bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public AssetBundle assetBundle { get { return done && errorText == null ? bundle ?? (bundle = new AssetBundle { name = url }) : null; } }
		/// <summary>
		/// The texture is left unchanged because this body is empty, unlike Unity, which decodes
		/// the downloaded image into it.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D tex) { }
		public void Dispose() { if (!done) cancel.Cancel(); }

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try {
				string path = LocalPath(url);
				if (path != null) {
					if (File.Exists(path)) data = await File.ReadAllBytesAsync(path, cancel.Token);
					else if (!path.EndsWith(".unity3d", StringComparison.OrdinalIgnoreCase)) errorText = "Couldn't open file " + path;
					// a missing asset bundle is missing art: it loads as a blank bundle
					return;
				}
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) {
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token)) {
					data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
					if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				errorText = e.Message;
			} finally {
				done = true;
			}
		}

		// file:// and jar:file:// URLs, and plain paths, are read from the disk.
		static string LocalPath(string url)
		{
			if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) url = url.Substring(4);
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Uri.UnescapeDataString(url.Substring(7)).Replace("!/", "/");
			return Path.IsPathRooted(url) ? url : null;
		}

		public static string EscapeURL(string s) { return HttpUtility.UrlEncode(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s) { return HttpUtility.UrlDecode(s, Encoding.UTF8); }

		// No cache here: the bundle is requested, and loads as a blank AssetBundle.
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
	}

	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? ""));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// A blank bundle: it holds no asset.
	public class AssetBundle : Object
	{
		public bool Contains(string name) { return false; }
		public Object Load(string name, Type type) { return null; }
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest(); }
		public void Unload(bool unloadAllLoadedObjects) { Engine.DestroyNow(this); }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get { return null; } }
	}
}
