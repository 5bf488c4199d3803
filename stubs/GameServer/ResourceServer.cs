// Stands in for the game's asset-bundle download server: serves GET /AssetBundles/<name> over HTTP on loopback.
using System;
using System.Net;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>
	/// A small HTTP file server for the current bundle set. The query string (?ver=...) is ignored.
	/// </summary>
	internal sealed class ResourceServer : IDisposable
	{
		public const string PATH_PREFIX = "/AssetBundles/";

		private readonly HttpListener listener = new HttpListener();
		private readonly Func<BundleSet> bundles;
		private readonly Action<string> log;

		public ResourceServer(int _port, Func<BundleSet> _bundles, Action<string> _log)
		{
			this.Port = _port;
			this.bundles = _bundles;
			this.log = _log;
			this.listener.Prefixes.Add(string.Format("http://{0}:{1}/", StandInServers.HOST, _port));
			this.listener.Start();
			Task.Run(this.Serve);
		}

		public int Port { get; }

		public void Dispose()
		{
			try {
				this.listener.Close();
			}
			catch (ObjectDisposedException) {
			}
		}

		private async Task Serve()
		{
			while (this.listener.IsListening) {
				HttpListenerContext context;
				try {
					context = await this.listener.GetContextAsync();
				}
				catch (Exception) {
					return;  // closed
				}
				try {
					this.Answer(context);
				}
				catch (Exception e) {
					if (this.log != null) {
						this.log("[res] " + e.Message);
					}
				}
			}
		}

		private void Answer(HttpListenerContext _context)
		{
			HttpListenerResponse response = _context.Response;
			string path = Uri.UnescapeDataString(_context.Request.Url.AbsolutePath);
			byte[] body = null;
			if (_context.Request.HttpMethod == "GET" && path.StartsWith(PATH_PREFIX, StringComparison.Ordinal)) {
				body = this.bundles().Find(path.Substring(PATH_PREFIX.Length));
			}
			if (this.log != null) {
				this.log(string.Format("[res] {0} {1} -> {2}", _context.Request.HttpMethod, path, body != null ? 200 : 404));
			}
			if (body == null) {
				response.StatusCode = 404;
				response.Close();
				return;
			}
			response.StatusCode = 200;
			response.ContentType = "application/octet-stream";
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}
	}
}
