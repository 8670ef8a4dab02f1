/*
 * Opens an OK modal with the title and body of a help entry from the asset help configuration, and
 * does nothing when no entry matches.
 */
using UnityEngine;

public class HelpImageButton : CommonImageButton {

	public int helpId;

	private string id{ get{
			// The option's id takes priority over the serialized helpId; for example, helpId 3
			// with no option gives the key no_3.
			return "no_" + ((this.option == null) ? helpId : option.i ("id", 0));
	} }

	public override void Click () {

		if (option != null && !option.has ("id"))
			return;
		
		var doc = SingletonAppMonoBehaviour<Common>.instance.asset.helpConf;
		if (!doc.has (id))
			return;
		
		var textDocument = doc.doc (id);
		ShowModal (textDocument);
	}

	void ShowModal (Document _textDocument) {
		var modal = SingletonAppMonoBehaviour<Common>.instance.modal;
		modal.Init (_textDocument.s ("title", string.Empty), true);
		var body_org = _textDocument.s ("body", string.Empty);
		modal.SetBody (body_org);
		modal.ShowOkModal ();
	}
}
