using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Loads the game's downloadable assets for their owners and keeps each while an owner holds it.
/// </summary>
public class ResourceManager : Singleton<ResourceManager>
{
	private readonly Dictionary<string, AssetModel> m_Cache = new Dictionary<string, AssetModel>();
	private readonly Dictionary<string, List<UnityEngine.Object>> m_Owners = new Dictionary<string, List<UnityEngine.Object>>();
	private readonly HashSet<UnityEngine.Object> m_ReleaseWithOwner = new HashSet<UnityEngine.Object>();

	void LateUpdate()
	{
		foreach (UnityEngine.Object owner in m_ReleaseWithOwner.Where(o => o == null).ToList()) {
			m_ReleaseWithOwner.Remove(owner);
			Unload(owner);
		}
	}

	/// <summary>
	/// Loads the paths for the owner and calls back once with all of them, or with the error.
	/// useCache takes the assets already loaded; showLoading blocks input while loading;
	/// releaseWithOwner lets go of them when the owner is destroyed.
	/// </summary>
	public void LoadAsyncRequest(List<string> paths, UnityEngine.Object owner, Action<AssetsModel> onComplete, bool useCache = true, bool showLoading = false, bool releaseWithOwner = true)
	{
		List<string> missing = paths.Where(p => !useCache || !m_Cache.ContainsKey(p)).Distinct().ToList();
		if (showLoading) {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		}
		StartCoroutine(Singleton<NetworkManager>.I.RequestAssetsCoroutine(missing, (loaded) => {
			if (showLoading) {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			}
			var assets = new AssetsModel { Error = loaded.Error };
			if (loaded.Error == Error.None) {
				foreach (string path in paths) {
					AssetModel asset;
					assets.results[path] = loaded.results.TryGetValue(path, out asset) ? asset : m_Cache[path];
					m_Cache[path] = assets.results[path];
					Hold(path, owner, releaseWithOwner);
				}
			}
			onComplete(assets);
		}, true));
	}

	/// <summary>
	/// Loads one path for the owner; the callback comes only when it loaded.
	/// </summary>
	public void LoadAsyncRequest(string path, UnityEngine.Object owner, Action<AssetModel> onComplete)
	{
		LoadAsyncRequest(new List<string> { path }, owner, (assets) => {
			if (assets.Error == Error.None) {
				onComplete(assets.results[path]);
			}
		});
	}

	/// <summary>
	/// Loads one path for the owner and ends when it is loaded, calling back with it; a failed
	/// load ends at once, calling back (with no asset) only with notifyError.
	/// </summary>
	public IEnumerator LoadAsync(string path, UnityEngine.Object owner, Action<AssetModel> onComplete, bool useCache = true, bool showLoading = false, bool releaseWithOwner = true, bool notifyError = false)
	{
		AssetsModel assets = null;
		LoadAsyncRequest(new List<string> { path }, owner, (ret) => assets = ret, useCache, showLoading, releaseWithOwner);
		while (assets == null) {
			yield return null;
		}
		if (assets.Error == Error.None) {
			onComplete(assets.results[path]);
		} else if (notifyError) {
			onComplete(new AssetModel { path = path });
		}
	}

	private void Hold(string path, UnityEngine.Object owner, bool releaseWithOwner)
	{
		if (releaseWithOwner) {
			m_ReleaseWithOwner.Add(owner);
		}
		List<UnityEngine.Object> owners;
		if (!m_Owners.TryGetValue(path, out owners)) {
			m_Owners[path] = owners = new List<UnityEngine.Object>();
		}
		if (!owners.Contains(owner)) {
			owners.Add(owner);
		}
	}

	/// <summary>
	/// The owner lets go of everything it holds.
	/// </summary>
	public void Unload(UnityEngine.Object owner)
	{
		foreach (string path in m_Owners.Keys.ToList()) {
			Unload(path, owner);
		}
	}

	public bool IsLoaded(string path)
	{
		return m_Cache.ContainsKey(path);
	}

	/// <summary>
	/// The owner lets go of the path; the asset is dropped when nobody holds it.
	/// </summary>
	public void Unload(string path, UnityEngine.Object owner)
	{
		List<UnityEngine.Object> owners;
		if (m_Owners.TryGetValue(path, out owners) && owners.Remove(owner) && owners.Count == 0) {
			m_Owners.Remove(path);
			m_Cache.Remove(path);
		}
	}
}
