/*
 * Draws an area header row with its name, description, achievement percentage, background texture
 * and bonus text, plus a blue ribbon for hard mode. Releasing a press resets every quest button
 * under its "QuestGrid" child.
 */
using UnityEngine;

public class AreaListRow : ListRowBase
{
	public UILabel areaLabel;

	public UILabel descriptionLabel;

	public UILabel bonusLabel;

	public UILabel achivementLabel;

	public UISprite achivementSprite;

	public UISprite monsterAttrSprite;

	public UISprite ribbonSprite;

	public Document areaDocument;

	public EncryptInt percentage = (EncryptInt)0;

	private void OnPress(bool _pressed)
	{
		if (!_pressed)
		{
			ReleaseAllListButtonPushed();
		}
	}

	/// <summary>
	/// Every child of QuestGrid must carry an AreaListButton; otherwise GetComponent returns null
	/// and the OnPress call throws.
	/// </summary>
	public void ReleaseAllListButtonPushed()
	{
		foreach (Transform item in base.transform.Find("QuestGrid"))
		{
			item.gameObject.GetComponent<AreaListButton>().OnPress(false);
		}
	}

	public override void UpdateContents()
	{
		areaLabel.text = areaDocument.s("name");
		descriptionLabel.text = areaDocument.s("description");
		achivementLabel.text = string.Format(Localization.instance.Get("C_AREALISTROW_STATE_ACHIEVEMENT"), percentage);
		// The achievement badge appears only at 100 percent or more.
		achivementSprite.gameObject.SetActive((int)percentage >= 100);
		SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(IPageComponentExtentions.SetTexture((IPageComponent)this, "area/area_" + areaDocument.s("area_image_id"), bgTexture, null));
		bonusLabel.text = areaDocument.s("bonus_label");
		// The ribbon sprite is changed only for hard mode; otherwise it keeps whatever sprite it
		// already has.
		if (areaDocument.b("is_hard_mode"))
		{
			ribbonSprite.spriteName = "bg-ribbon_blue";
		}
	}
}
