/*
 * Shows one pickup notice from a document. On click it opens the linked page when IsValidTime
 * accepts the notice's start and end seconds. Otherwise it shows an alert whose OK closes the
 * notice.
 */
using UnityEngine;

public class PickupInfoParts : PagePartsBase
{
	public UITexture pickupInfoTexture;
	public UILabel titleLabel;
	public UILabel spanLabel;
	public UILabel bodyLabel;
	public UIPanel spanPanel;
	public UIDraggablePanel draggablePanel;
	public UIDragPanelContents dragPanelContents;

	private Document infoDoc;

	public void Show(Document _doc)
	{
		infoDoc = _doc;
		Common.instance.StartPageCoroutine(this.SetTexture(infoDoc.s("image_name", string.Empty), pickupInfoTexture, ()=>{}));
		if(infoDoc.s("title", string.Empty) != string.Empty)
		{
			titleLabel.text = infoDoc.s("title", string.Empty);
		}
		else
		{
			titleLabel.text = Localization.instance.Get("HOME_PICKUP_INFO_TITLE_DEFAULT");
		}
		string bodystr = infoDoc.s("body", string.Empty);
		// Removes literal backslash-r pairs (the two characters, not carriage returns) from the
		// body text.
		bodystr = bodystr.Replace("\\r", string.Empty);
		bodyLabel.text = bodystr;
		spanLabel.text = infoDoc.s("term_text", string.Empty);
	}
	
	public void OnClick()
	{
		// Missing start or end seconds are read as 0.
		if(PageBase.IsValidTime(infoDoc.i("began_sec", 0), infoDoc.i("ended_sec", 0)) == true)
		{
			this.CreateMessageAndShowPage(infoDoc.doc("onclick_option"), Common.instance, null, this);
		}
		else
		{
			Common.instance.modal.ShowOkModal(Localization.instance.Get("HOME_PICKUP_INFO_ALART_TITLE"), Localization.instance.Get("HOME_PICKUP_INFO_ALART_BODY"), 
				()=>{
					Common.instance.TweenZoomOut(gameObject, Common.instance.overlayGo, null);
				});
		}
	}
}
