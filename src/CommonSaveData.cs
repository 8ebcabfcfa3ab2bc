using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The save data shared by every player on the device, read from PlayerPrefs, where it is kept as JSON.
/// </summary>
public class CommonSaveData
{
	private const string KEY = "CommonSaveData";

	/// <summary>
	/// What the player has already seen.
	/// </summary>
	public class ReadData
	{
		public List<int> spawnAreaIds = new List<int>();
		public string titleSkipVersionName = string.Empty;

		public bool IsAreaSpawn(int areaId)
		{
			return spawnAreaIds.Contains(areaId);
		}

		public void SetAreaSpawn(int areaId)
		{
			if (!IsAreaSpawn(areaId)) {
				spawnAreaIds.Add(areaId);
			}
		}
	}

	public int lastAreaId;
	public ReadData read = new ReadData();

	public static CommonSaveData Load()
	{
		string json = PlayerPrefs.GetString(KEY, string.Empty);
		return string.IsNullOrEmpty(json) ? new CommonSaveData() : JsonSerializer.Deserialize<CommonSaveData>(json, NetworkManager.JsonOptions);
	}
}
