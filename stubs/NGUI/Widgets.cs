// Stand-in for the NGUI widget kit: only the members the game's scripts call, doing the real
// work (labels hold their text, sprites their sprite name, textures their texture, buttons
// switch their collider). Nothing is drawn; the example's view of the screen shows what each
// widget holds.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
}

public class UILabel : UIWidget
{
	[SerializeField] private string mText = string.Empty;

	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; }
	}

	internal override string Describe()
	{
		return "label \"" + mText + "\"" + (color.a < 1f ? " alpha " + color.a.ToString("F2") : string.Empty);
	}
}

public class UISprite : UIWidget
{
	public string spriteName;

	/// <summary>The sprites' sizes are not known here: a sprite keeps its size.</summary>
	public void MakePixelPerfect() { }

	internal override string Describe() { return "sprite " + spriteName; }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;

	internal override string Describe() { return "texture " + (mainTexture == null ? "(none)" : mainTexture.name); }
}

public class UIPanel : MonoBehaviour
{
	public Vector2 clipOffset;

	/// <summary>How many times the panel was redrawn; nothing is drawn here.</summary>
	public int refreshCount;

	public void Refresh() { refreshCount++; }

	internal override string Describe() { return "panel clip " + clipOffset; }
}

public class UIButton : MonoBehaviour
{
	/// <summary>A disabled button takes no clicks: its collider is switched with it.</summary>
	public bool isEnabled
	{
		get { return enabled && collider != null && collider.enabled; }
		set
		{
			if (collider != null) {
				collider.enabled = value;
			}
		}
	}

	internal override string Describe() { return isEnabled ? "button" : "button (disabled)"; }
}

/// <summary>On a click, sends functionName to the target with the clicked object.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(functionName)) {
			(target ?? gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>Lays its active children out in cells, left to right, maxPerLine a line (0: one line).</summary>
public class UIGrid : MonoBehaviour
{
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform) {
			if (!child.gameObject.activeSelf) {
				continue;
			}
			int x = maxPerLine > 0 ? i % maxPerLine : i;
			int y = maxPerLine > 0 ? i / maxPerLine : 0;
			child.localPosition = new Vector3(cellWidth * x, 0f - cellHeight * y, child.localPosition.z);
			i++;
		}
	}
}
