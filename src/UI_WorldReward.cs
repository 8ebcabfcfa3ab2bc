/*
 * Shows an area's normal and hard reward, each with an image, name and progress label. Open stores
 * the area data, activates the panel with its content hidden and starts a coroutine. The coroutine
 * finds the image paths, requests both assets, fills the widgets and then reveals the content. A
 * non-weapon reward type or a failed request closes the panel instead. The requested paths stay
 * loaded until CleanUpAssets runs, either on the next Open or when the object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Message;

public class UI_WorldReward : MonoBehaviour
{
	[SerializeField]
	private GameObject m_object;
	[SerializeField]
	private UILabel m_normalLabel;
	[SerializeField]
	private UILabel m_normalNameLabel;
	[SerializeField]
	private UITexture m_normalTexture;
	[SerializeField]
	private UISprite m_normalCompleteSprite;
	
	[SerializeField]
	private UILabel m_hardLabel;
	[SerializeField]
	private UILabel m_hardNameLabel;
	[SerializeField]
	private UITexture m_hardTexture;
	[SerializeField]
	private UISprite m_hardCompleteSprite;
	
	private AreaModel.Param m_areaModel;
	/// <summary>
	/// Kept after loading so that CleanUpAssets can unload the same paths, with this component as
	/// the owner.
	/// </summary>
	private string m_normalPath;
	private string m_hardPath;
	private AssetsModel m_assets;
	
	private void OnDestroy()
	{
		CleanUpAssets();
	}

	public void CleanUpAssets()
	{
		// The widgets drop their textures before those textures are unloaded.
		m_normalTexture.mainTexture = null;
		m_hardTexture.mainTexture = null;
		if (Singleton<ResourceManager>.IsValid())
		{
			if(false == string.IsNullOrEmpty(m_normalPath))
			{
				Singleton<ResourceManager>.I.Unload(m_normalPath, this);
			}
			if(false == string.IsNullOrEmpty(m_hardPath))
			{
				Singleton<ResourceManager>.I.Unload(m_hardPath, this);
			}
		}
	}
	
	public void Open( AreaModel.Param param)
	{
		// Textures of an earlier Open are let go before their paths are replaced.
		CleanUpAssets();
		m_areaModel = param;
		gameObject.SetActive(true);
		// The content stays hidden until the coroutine has filled every widget.
		m_object.SetActive(false);
		StartCoroutine(OpenImp());
	}

	private IEnumerator OpenImp()
	{
		// Stays true while loading, and every exit of the coroutine sets it back to false.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// Only Weapon rewards resolve to an image path; any other type ends the coroutine.
		switch(m_areaModel.NormalRewardType)
		{
		case AreaModel.RewardTypeIndex.Weapon:
			m_normalPath = WeaponModel.GetImagePath(m_areaModel.normalRewardId);
			break;
		default:
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			Close();
			yield break;
		}
		switch(m_areaModel.HardRewardType)
		{
		case AreaModel.RewardTypeIndex.Weapon:
			m_hardPath = WeaponModel.GetImagePath(m_areaModel.hardRewardId);
			break;
		default:
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			Close();
			yield break;
		}
		
		// Reset so that a null after the request means the callback did not deliver results.
		m_assets = null;
		var paths = new List<string>();
		paths.Add(m_normalPath);
		paths.Add(m_hardPath);
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestAssetsCoroutine(paths,
		                                                                               delegate(AssetsModel assets) { m_assets = assets; },
		                                                                               false));

		if (null == m_assets)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			Close();
			yield break;
		}
		m_normalTexture.mainTexture = m_assets.results[m_normalPath].asset as Texture;
		m_hardTexture.mainTexture = m_assets.results[m_hardPath].asset as Texture;
		
		m_normalNameLabel.text = m_areaModel.normalRewardName;
		// The label shows the remaining percentage, so normalPercent 30 is formatted as "70". A
		// value of 100 or more shows the complete message and sprite.
		if(100 > m_areaModel.normalPercent)
		{
			m_normalLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WORLD_REWARD_NORMAL), (100 - m_areaModel.normalPercent).ToString());
			m_normalCompleteSprite.gameObject.SetActive(false);
		}
		else
		{
			m_normalLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WORLD_REWARD_NORMAL_COMPLETE));
			m_normalCompleteSprite.gameObject.SetActive(true);
		}
		
		m_hardNameLabel.text = m_areaModel.hardRewardName;
		if(100 > m_areaModel.hardPercent)
		{
			m_hardLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WORLD_REWARD_HARD), (100 - m_areaModel.hardPercent).ToString());
			m_hardCompleteSprite.gameObject.SetActive(false);
		}
		else
		{
			m_hardLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WORLD_REWARD_HARD_COMPLETE));
			m_hardCompleteSprite.gameObject.SetActive(true);
		}
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		m_object.SetActive(true);
	}
	
	public void Close()
	{
		// Only deactivates the panel; the loaded assets remain until the next Open or OnDestroy.
		gameObject.SetActive(false);
	}
	
	private void OnButtonClose()
	{
		Close();
	}
}
