/*
 * Builds the story selection list from document with the row_config settings, then links each
 * filtered row to the row after it through next_story_id. With no document there are no rows, and
 * LoadListDocs returns an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorySelectListParts : AlbumSelectParts {
	public Document document;
	
	public override List<Document> LoadListDocs(){
		if (document == null) {
			return new List<Document>();
		}

		return document.docList;
	}

	public override void LoadListRows(){
		RemoveListRows();
		if (document == null) {
			return;
		}
		
		Document rowOption = option.doc("row_config");
		document = BeforeLoadListRows(document);
		LoadListRowsCore(document, rowOption);
		AfterLoadListRows();

		page.common.StartPageCoroutine( UpdateContentsDelay() ); 

		GridRepositionNow();
		AfterGridReposition();

		InitDraggablePanel();
		ChangeRowsFadeInPanels(1f,true);
	}

	public override void LoadListRowsCore(Document _document, Document _rowOption){
		base.LoadListRowsCore(_document,_rowOption);
		// next_story_idをrowに追加する
		for (int cnt = 0; cnt < filteredDocuments.Count; cnt ++) {
			Document doc = filteredDocuments[cnt];
			
			Document nextDoc = null;
			if (cnt < filteredDocuments.Count - 1) {
				nextDoc = filteredDocuments[cnt + 1];
			}
			// The last row gets null, and a following row without an id gives an empty string.
			doc.AddField("next_story_id",nextDoc != null ? nextDoc.s("id", string.Empty): null);
		}
	}
}
