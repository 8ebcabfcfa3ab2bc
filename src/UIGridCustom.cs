using UnityEngine;

/// <summary>
/// A grid whose line is centered on it, so that the buttons shown stay in the middle.
/// </summary>
public class UIGridCustom : UIGrid
{
	public new void Reposition()
	{
		base.Reposition();
		int count = 0;
		foreach (Transform child in transform) {
			if (child.gameObject.activeSelf) {
				count++;
			}
		}
		float shift = cellWidth * (Mathf.Min(count, maxPerLine > 0 ? maxPerLine : count) - 1) * 0.5f;
		foreach (Transform child in transform) {
			if (child.gameObject.activeSelf) {
				child.localPosition -= new Vector3(shift, 0f, 0f);
			}
		}
	}
}
