/*
 * Rebuilds the story list from document using the row settings stored in option under
 * rowConfigKey, then starts a delayed content update, repositions the grid and fades the rows in.
 */
using UnityEngine;

public class StoryListParts : ListParts {
	public Document document;
	public string rowConfigKey;

	public override void LoadListRows(){
		RemoveListRows();
		if (document == null || rowConfigKey == string.Empty) {
			return;
		}

		Document rowOption = option.doc(rowConfigKey);
		document = BeforeLoadListRows(document);
		LoadListRowsCore(document, rowOption);
		AfterLoadListRows();

		page.common.StartPageCoroutine( UpdateContentsDelay() ); 
		
		GridRepositionNow();
		AfterGridReposition();
		ChangeRowsFadeInPanels(1f,true);
	}

}
