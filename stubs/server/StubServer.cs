// Stand-in for the game's web server: plain HTTP on 127.0.0.1, on a free port, answering from a
// data folder. A request to "a/b" answers api/a/b.json, or api/a/b_V.json where the posted JSON
// holds a value V (the area list for the "wid" sent, say); "assets/PATH" answers assets/PATH.
// Anything else is 404. It computes nothing: the answers are the folder's files.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;

public sealed class StubServer
{
	private readonly string m_DataFolder;
	private HttpListener m_Listener;
	private int m_Port;

	public StubServer(string dataFolder)
	{
		m_DataFolder = dataFolder;
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		m_Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
	}

	/// <summary>The address to give the game, ending with "/".</summary>
	public string Url { get { return "http://127.0.0.1:" + m_Port + "/"; } }

	/// <summary>Starts answering; after a Stop it starts again on the same port.</summary>
	public void Start()
	{
		if (m_Listener != null) {
			return;
		}
		m_Listener = new HttpListener();
		m_Listener.Prefixes.Add(Url);
		m_Listener.Start();
		HttpListener listener = m_Listener;
		Task.Run(() => Serve(listener));
	}

	public void Stop()
	{
		if (m_Listener != null) {
			m_Listener.Close();
			m_Listener = null;
		}
	}

	private async Task Serve(HttpListener listener)
	{
		while (listener.IsListening) {
			HttpListenerContext context;
			try {
				context = await listener.GetContextAsync();
			} catch (Exception) {
				return;
			}
			try {
				Answer(context);
			} catch (Exception) {
				context.Response.StatusCode = 500;
			}
			context.Response.Close();
		}
	}

	private void Answer(HttpListenerContext context)
	{
		string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'));
		string file = path.StartsWith("assets/") ? Path.Combine(m_DataFolder, path) : ApiFile(path, context.Request);
		if (file == null || !File.Exists(file) || path.Contains("..")) {
			context.Response.StatusCode = 404;
			return;
		}
		byte[] data = File.ReadAllBytes(file);
		context.Response.ContentType = file.EndsWith(".json") ? "application/json" : "application/octet-stream";
		context.Response.OutputStream.Write(data, 0, data.Length);
	}

	private string ApiFile(string path, HttpListenerRequest request)
	{
		string basePath = Path.Combine(m_DataFolder, "api", path);
		string body = new StreamReader(request.InputStream).ReadToEnd();
		if (body.TrimStart().StartsWith("{")) {
			foreach (JsonProperty property in JsonDocument.Parse(body).RootElement.EnumerateObject()) {
				string file = basePath + "_" + property.Value.ToString() + ".json";
				if (File.Exists(file)) {
					return file;
				}
			}
		}
		return basePath + ".json";
	}
}
