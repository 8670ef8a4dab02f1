/*
 * Builds a button from the options. It picks a prefab by type (help, exchange, or the common
 * button otherwise) and places it under this part. It gives the normal, hover and pressed states
 * the same sprite and sets the disabled sprite, label and collider. Finally it applies any
 * background and label options and registers the panel for fading in.
 */
using UnityEngine;

public class BasicButton : PagePartsBase, IPageComponent
{
	public override void OnLoadOption()
	{
		GameObject buttonPrefab = null;

		switch (option.s("prefabType"))
		{
		case "help":
			buttonPrefab = common.helpImageButton;
			break;
		case "exchange":
			buttonPrefab = common.exchangeButton;
			break;
		default:
			buttonPrefab = common.commonImageButton;
			break;
		}

		GameObject go = common.InstantiateByRatio(buttonPrefab) as GameObject;
		go.transform.parent = this.transform;
		go.transform.localPosition = Vector3.zero;

		UIImageButton button = go.GetComponent<UIImageButton>();

		string sprite = option.s("sprite");
		button.normalSprite = sprite;
		button.hoverSprite = sprite;
		button.pressedSprite = sprite;
		button.disabledSprite = option.s("spriteDisabled");

		CommonImageButton cButton = go.GetComponent<CommonImageButton>();
		cButton.option = option;

		this.SetSprite(sprite, cButton.background);
		this.SetLabel(option.s("text"), cButton.label);

		this.SetButtonCollider(option, button);

		// These optional settings run after the default sprite and label have been set.
		if(option.has("background"))
		{
			this.SetSpriteOption(option.doc("background"), cButton.background);
		}

		if(option.has("label"))
		{
			this.SetLabelOption(option.doc("label"), cButton.label);
		}

		fadeInPanels.Add(go.GetComponent<UIPanel>());
	}
}
