// Stand-in for the spreadsheet web service, the house-ads server and the thumbnail host: one small
// HTTP server on 127.0.0.1 that serves the files of a data folder.
//   GET /exec?ssid=ID&sheet=NAME&pass=PASS&action=GetData  the worksheet data/spreadsheets/ID/NAME.json
//       (a JSON array of rows); "Incorrect Password." (quoted) when PASS is not
//       data/spreadsheets/ID/password.txt; [] for an unknown spreadsheet or worksheet.
//   GET /loadbanner.php?...  the <banner> document data/houseads/banner.xml; "OK" for clicked=1 and
//       impressieok=1.
//   GET /thumbs/NAME.png  a blank placeholder image.
// In served JSON and XML, {server} becomes this server's base address. Files are read on each
// request. One line a request goes to standard output: method, path and query, status.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Server {

	public sealed class StubServer : IDisposable {
		readonly HttpListener listener = new HttpListener();
		readonly string dataFolder;

		public int Port { get; private set; }
		public string BaseAddress { get { return "http://127.0.0.1:" + Port; } }

		StubServer (int port, string dataFolder) {
			Port = port;
			this.dataFolder = dataFolder;
		}

		// Port 0 takes a free port (see Port).
		public static StubServer Start (int port, string dataFolder) {
			if (port == 0) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			StubServer server = new StubServer(port, dataFolder);
			server.listener.Prefixes.Add(server.BaseAddress + "/");
			server.listener.Start();
			new Thread(server.Listen) { IsBackground = true, Name = "StubServer" }.Start();
			return server;
		}

		public void Dispose () {
			if (listener.IsListening) listener.Close();
		}

		void Listen () {
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return;
				}
				ThreadPool.QueueUserWorkItem(Handle, context);
			}
		}

		void Handle (object state) {
			HttpListenerContext context = (HttpListenerContext)state;
			HttpListenerRequest request = context.Request;
			int status = 200;
			string contentType = "text/plain; charset=utf-8";
			byte[] body;
			try {
				string path = request.Url.AbsolutePath;
				NameValueCollection query = request.QueryString;
				if (path == "/exec") {
					contentType = "application/json; charset=utf-8";
					body = Encoding.UTF8.GetBytes(GetData(query));
				} else if (path == "/loadbanner.php") {
					if (query["clicked"] == "1" || query["impressieok"] == "1") {
						body = Encoding.UTF8.GetBytes("OK");
					} else {
						contentType = "text/xml; charset=utf-8";
						body = Encoding.UTF8.GetBytes(ReadServed(Path.Combine(dataFolder, "houseads", "banner.xml")));
					}
				} else if (path.StartsWith("/thumbs/", StringComparison.Ordinal) && path.EndsWith(".png", StringComparison.Ordinal)) {
					contentType = "image/png";
					body = BlankPng;
				} else {
					status = 404;
					body = Encoding.UTF8.GetBytes("Not found.");
				}
			} catch (Exception e) {
				status = 500;
				body = Encoding.UTF8.GetBytes(e.Message);
			}
			try {
				context.Response.StatusCode = status;
				context.Response.ContentType = contentType;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			} catch (Exception) {
				// The client went away.
			}
			Console.WriteLine(request.HttpMethod + " " + request.RawUrl + " " + status);
		}

		static readonly Regex plainName = new Regex("^[A-Za-z0-9_.-]+$");

		// The spreadsheet web service's GetData: the worksheet's rows, checked against the password.
		string GetData (NameValueCollection query) {
			string ssid = query["ssid"], sheet = query["sheet"], pass = query["pass"];
			if (query["action"] != "GetData") return "\"Unknown action.\"";
			if (ssid == null || !plainName.IsMatch(ssid) || ssid.Contains("..")) return "[]";
			string folder = Path.Combine(dataFolder, "spreadsheets", ssid);
			string passwordFile = Path.Combine(folder, "password.txt");
			if (!File.Exists(passwordFile)) return "[]";
			if (pass != File.ReadAllText(passwordFile).Trim()) return "\"Incorrect Password.\"";
			if (sheet == null || !plainName.IsMatch(sheet) || sheet.Contains("..")) return "[]";
			string sheetFile = Path.Combine(folder, sheet + ".json");
			return File.Exists(sheetFile) ? ReadServed(sheetFile) : "[]";
		}

		string ReadServed (string file) {
			return File.ReadAllText(file).Replace("{server}", BaseAddress);
		}

		// A blank placeholder image: a 1 x 1 light grey PNG.
		static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGN4AAAA4gDhFXZEAAAAAABJRU5ErkJggg==");
	}
}
