/*
 * Stores one click callback from OpenImmediate and calls it with itself when a button click is
 * reported.
 */
using UnityEngine;

public class UI_WorldAreaUnknown : MonoBehaviour
{
	private System.Action<UI_WorldAreaUnknown>	m_OnClick		= null;		//クリック時の動作
	
	/// <summary>
	/// 画像をすぐに新しくする
	/// </summary>
	public void OpenImmediate(System.Action<UI_WorldAreaUnknown> onClick)
	{
		m_OnClick			= onClick;
	}
	
	//---------------------------------------------------
	// ボタンクリック
	//---------------------------------------------------
	public void OnButton(GameObject buttonObj)
	{
		// Every name falls to default, so any click calls the stored callback if one is set.
		switch(buttonObj.name)
		{
			default:									//それ以外（通常はワールドエリア）
				if(m_OnClick != null)			m_OnClick(this);
				break;
			}
	}
}
