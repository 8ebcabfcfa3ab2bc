using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item shop. Its purchase flow is not in this repository; after a purchase it hands the
/// player's items to m_OnRequestBuyComplete.
/// </summary>
public class UI_ItemShop : MonoBehaviour
{
	public System.Action<List<ItemModel.Param>> m_OnRequestBuyComplete;
}
