/// <summary>
/// Page part whose two click handlers request receipt of all presents, one adding without_unit=true
/// to the query. Touch input is disabled until the response arrives. Any rewards in the response
/// are shown in a contents dialog. If the cached user_presents collection is then empty, the
/// current page is closed and navigation goes back. Any ListParts under the page reinitialises its
/// draggable panel.
/// </summary>
public class UserPresentReceiveAllImageButton : PagePartsBase {
	private void ReceiveAllClick(){
		PresentReceiveRequest();
	}
	private void ReceiveAllWithoutUnitClick() {
		PresentReceiveRequest(true);
	}
	private void PresentReceiveRequest(bool _withoutUnit = false) {
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
		var url = Setting.getBaseURL() + "/user_presents/receive/";
		if(_withoutUnit) {
			url += "?without_unit=true";
		}
		JSONRequester.GetFromServer(url, (_json) => {
			SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
			SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json);

			var responseDocument = new Document(_json);
			// 交換できたもの
			if(responseDocument.docs("rewards").Count > 0) {
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowContentsDialog(
					responseDocument.s("modal_title"),
					responseDocument.s("modal_body"),
					responseDocument.docs("rewards"),
					UIWidget.Pivot.Right
				);
			}
			if(SingletonAppMonoBehaviour<Common>.instance.cache.Get("user_presents").Count <= 0) {
				SingletonAppMonoBehaviour<Common>.instance.CurrentPageCloseAndBack();
			}

			var list = page.GetComponentInChildren<ListParts>();
			if(list != null) {
				list.InitDraggablePanel();
			}
		});
	}
}
