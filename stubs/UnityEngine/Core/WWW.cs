// Stand-in for the engine's WWW: a real HTTP GET, done when it is made, so it is complete before the
// next frame; text, error and a texture made from the bytes.
using System;
using System.Net.Http;

namespace UnityEngine {

	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		byte[] data = new byte[0];
		string failure;
		Texture2D madeTexture;

		public WWW (string url) {
			try {
				using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult()) {
					data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				failure = e is System.Threading.Tasks.TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
			}
		}

		public bool isDone { get { return true; } }
		public string error { get { return failure; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
		public override bool keepWaiting { get { return false; } }

		public Texture2D texture {
			get {
				if (madeTexture == null) {
					madeTexture = new Texture2D(2, 2);
					madeTexture.LoadImage(data);
				}
				return madeTexture;
			}
		}

		public void LoadImageIntoTexture (Texture2D tex) { tex.LoadImage(data); }

		public void Dispose () { }
	}
}
