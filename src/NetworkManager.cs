using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Talks to the game server over HTTP: requests are posted as JSON to BaseUrl + url, and
/// assets are fetched from BaseUrl + "assets/" + path. Answers come back on the frame loop.
/// </summary>
public class NetworkManager : Singleton<NetworkManager>
{
	public const string ASSET_URL = "assets/";

	public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions {
		IncludeFields = true,
		Converters = { new JsonStringEnumConverter() },
	};

	private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

	/// <summary>
	/// The game server's address, ending with "/".
	/// </summary>
	public string BaseUrl;

	public void Request<TRecv>(string url, Action<TRecv> onComplete, string loadingMessage) where TRecv : NetworkModel, new()
	{
		StartCoroutine(RequestCoroutine("{}", url, onComplete, loadingMessage));
	}

	public void Request<TSend, TRecv>(string url, TSend param, Action<TRecv> onComplete, string loadingMessage) where TRecv : NetworkModel, new()
	{
		StartCoroutine(RequestCoroutine(JsonSerializer.Serialize(param, JsonOptions), url, onComplete, loadingMessage));
	}

	/// <summary>
	/// Calls back once with the answer, or with an empty answer whose Error says what failed.
	/// </summary>
	private IEnumerator RequestCoroutine<TRecv>(string body, string url, Action<TRecv> onComplete, string loadingMessage) where TRecv : NetworkModel, new()
	{
		if (!string.IsNullOrEmpty(loadingMessage)) {
			Debug.Log(loadingMessage);
		}
		Task<string> task = Post(url, body);
		// Waits a frame at least, as the engine's loaders do, so the answer never comes inside the caller's call.
		do {
			yield return null;
		} while (!task.IsCompleted);
		TRecv ret;
		if (task.IsFaulted) {
			ret = new TRecv { Error = ToError(task.Exception.InnerException) };
			Debug.LogWarning("Request " + url + " failed: " + ret.Error);
		} else {
			ret = JsonSerializer.Deserialize<TRecv>(task.Result, JsonOptions);
		}
		onComplete(ret);
	}

	private async Task<string> Post(string url, string body)
	{
		using (HttpResponseMessage response = await s_Client.PostAsync(BaseUrl + url, new StringContent(body, Encoding.UTF8, "application/json"))) {
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsStringAsync();
		}
	}

	private static Error ToError(Exception e)
	{
		var http = e as HttpRequestException;
		if (http == null || http.StatusCode == null) {
			return Error.Connection;
		}
		return http.StatusCode == System.Net.HttpStatusCode.NotFound ? Error.NotFound : Error.Server;
	}

	/// <summary>
	/// Downloads the assets; images become textures. A failed download is called back, with its
	/// Error, only with notifyError; otherwise the callback comes on success alone.
	/// </summary>
	public IEnumerator RequestAssetsCoroutine(List<string> paths, Action<AssetsModel> onComplete, bool notifyError)
	{
		var assets = new AssetsModel();
		foreach (string path in paths) {
			if (assets.results.ContainsKey(path)) {
				continue;
			}
			Task<byte[]> task = s_Client.GetByteArrayAsync(BaseUrl + ASSET_URL + path);
			do {
				yield return null;
			} while (!task.IsCompleted);
			if (task.IsFaulted) {
				assets.Error = ToError(task.Exception.InnerException);
				Debug.LogWarning("Asset " + path + " failed: " + assets.Error);
				break;
			}
			assets.results[path] = new AssetModel { path = path, asset = ToAsset(path, task.Result) };
		}
		if (assets.Error == Error.None || notifyError) {
			onComplete(assets);
		}
	}

	private static UnityEngine.Object ToAsset(string path, byte[] data)
	{
		var texture = new Texture2D(0, 0);
		if (texture.LoadImage(data)) {
			texture.name = path;
			return texture;
		}
		return new TextAsset(Encoding.UTF8.GetString(data)) { name = path };
	}
}
