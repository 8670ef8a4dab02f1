/*
 * Draws one quest button in an area list: its name, wave count, boss or monster label, attribute
 * icon, and clear progress across normal, hard and very hard. Init stores the document and the
 * owning AreaSelectParts and then draws the button. Clicks are passed to listParts, and a press
 * swaps the background sprite.
 */
using UnityEngine;

public class AreaListButton : MonoBehaviour, IPageComponent
{
	private enum Status
	{
		NONE,
		NEW,
		CLEAR,
		COMPLETE
	}

	public UILabel questLabel;

	public UILabel bossLabel;

	public UILabel waveLabel;

	public UISprite bossSprite;

	public UISprite attrSprite;

	public UISprite iconSprite;

	public GameObject newIconGo;

	public UISprite backgroundSprite;

	public UILabel normalClearLabel;

	public UILabel hardClearLabel;

	public UILabel veryHardClearLabel;

	private AreaSelectParts listParts;

	private Document document;

	public Document areaDoc;

	/// <summary>
	/// The sprite used when the button is not pressed; the pressed name is derived from it by
	/// PushedSpriteName.
	/// </summary>
	public string backgroundSpriteName = "9s_btnLarge_basic";

	public void Init(Document document, AreaSelectParts listParts)
	{
		this.document = document;
		this.listParts = listParts;
		UpdateContents();
	}

	private void UpdateContents()
	{
		questLabel.text = document.s("name");
		// The "00" format pads to two digits: 3 becomes "wave:03" and 12 stays "wave:12".
		waveLabel.text = "wave:" + document.i("wave_count").ToString("00");
		// boss_label takes priority over monster_label. With neither, a placeholder label is shown
		// in the monster style, and all three branches place the quest label at the same position.
		if (document.s("boss_label") != string.Empty)
		{
			bossLabel.text = document.s("boss_label");
			bossSprite.spriteName = "icon-monster";
			bossLabel.transform.localScale = new Vector3(9f, 9f, 1f);
			// Colours are channel values over 255; for example, 37/51 equals 185/255.
			bossLabel.color = new Color(37f / 51f, 58f / 255f, 41f / 255f);
			bossLabel.effectColor = new Color(1f, 1f, 1f, 1f);
			bossLabel.gameObject.SetActive(true);
			bossSprite.gameObject.SetActive(true);
			questLabel.transform.localPosition = new Vector3(-98.5f, 14f, -1f);
		}
		else if (document.s("monster_label") != string.Empty)
		{
			bossLabel.text = document.s("monster_label");
			bossSprite.spriteName = "icon-monster_zako";
			bossLabel.transform.localScale = new Vector3(7f, 7f, 1f);
			bossLabel.color = new Color(109f / 255f, 86f / 255f, 58f / 255f);
			bossLabel.effectColor = new Color(243f / 255f, 234f / 255f, 14f / 17f);
			bossLabel.gameObject.SetActive(true);
			bossSprite.gameObject.SetActive(true);
			questLabel.transform.localPosition = new Vector3(-98.5f, 14f, -1f);
		}
		else
		{
			bossLabel.text = "？？？";
			bossSprite.spriteName = "icon-monster_zako";
			bossLabel.transform.localScale = new Vector3(7f, 7f, 1f);
			bossLabel.color = new Color(109f / 255f, 86f / 255f, 58f / 255f);
			bossLabel.effectColor = new Color(243f / 255f, 234f / 255f, 14f / 17f);
			bossLabel.gameObject.SetActive(true);
			bossSprite.gameObject.SetActive(true);
			questLabel.transform.localPosition = new Vector3(-98.5f, 14f, -1f);
		}
		// Uses "unknown" when attr_id is missing, giving the sprite name "attr-unknown".
		attrSprite.spriteName = "attr-" + document.s("attr_id", "unknown");
		// COMPLETE shows the icon and hides the clear labels. The other states show the labels
		// coloured for each difficulty, and NEW also shows the new marker.
		switch (CheckStatus())
		{
		case Status.COMPLETE:
			newIconGo.SetActive(false);
			iconSprite.gameObject.SetActive(true);
			SetClearLabel(false);
			break;
		case Status.CLEAR:
			newIconGo.SetActive(false);
			iconSprite.gameObject.SetActive(false);
			SetClearLabel();
			break;
		case Status.NEW:
			newIconGo.SetActive(true);
			iconSprite.gameObject.SetActive(false);
			SetClearLabel();
			break;
		case Status.NONE:
		default:
			newIconGo.SetActive(false);
			iconSprite.gameObject.SetActive(false);
			SetClearLabel();
			break;
		}
	}

	public void OnPress(bool _pressed)
	{
		if (_pressed)
		{
			backgroundSprite.spriteName = IPageComponentExtentions.PushedSpriteName(this, backgroundSpriteName);
		}
		else
		{
			backgroundSprite.spriteName = backgroundSpriteName;
		}
	}

	public void RowClick()
	{
		listParts.RowClick(document);
	}

	/// <summary>
	/// Each clear count must be integer text, since int.Parse throws otherwise. Examples: 2/1/1
	/// gives COMPLETE, 1/0/0 gives CLEAR and 0/0/0 gives NEW.
	/// </summary>
	private Status CheckStatus()
	{
		if (int.Parse(document.s("normal_clear")) > 0 && int.Parse(document.s("hard_clear")) > 0 && int.Parse(document.s("very_hard_clear")) > 0)
		{
			return Status.COMPLETE;
		}
		if (int.Parse(document.s("normal_clear")) > 0 || int.Parse(document.s("hard_clear")) > 0 || int.Parse(document.s("very_hard_clear")) > 0)
		{
			return Status.CLEAR;
		}
		return Status.NEW;
	}

	/// <summary>
	/// Shows or hides all three labels. When shown, a label is gold if its count is above zero and
	/// brown otherwise.
	/// </summary>
	private void SetClearLabel(bool _show = true)
	{
		normalClearLabel.gameObject.SetActive(_show);
		hardClearLabel.gameObject.SetActive(_show);
		veryHardClearLabel.gameObject.SetActive(_show);
		if (_show)
		{
			Color clearedColor = new Color(254f / 255f, 210f / 255f, 48f / 255f);
			Color notClearedColor = new Color(115f / 255f, 99f / 255f, 88f / 255f);
			normalClearLabel.color = ((int.Parse(document.s("normal_clear")) <= 0) ? notClearedColor : clearedColor);
			hardClearLabel.color = ((int.Parse(document.s("hard_clear")) <= 0) ? notClearedColor : clearedColor);
			veryHardClearLabel.color = ((int.Parse(document.s("very_hard_clear")) <= 0) ? notClearedColor : clearedColor);
		}
	}
}
