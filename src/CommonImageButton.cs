/*
 * A button that, on Click, shows the page described by onClickDocument. If that document is not
 * set, it is taken from option's "OnClick" entry on the first click and reused afterwards.
 */
using UnityEngine;

public class CommonImageButton : MonoBehaviour, IPageComponent {
	public UILabel label;
	public UISprite background;
	public Document option;
	public Document document;
	public Document onClickDocument;
	
	public virtual void Click () {
		if (onClickDocument == null) {
			onClickDocument = option.doc("OnClick");
		}
		
		this.CreateMessageAndShowPage(onClickDocument, Common.instance, document, this);
	}

	public virtual void Init () {
	}
}
