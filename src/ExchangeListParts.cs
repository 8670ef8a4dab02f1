/*
 * Shows an exchange list split into tabs. BeforeLoadListRows stores four sub-documents in tab
 * order and returns the one for the active tab, and LoadListRowsCore picks the row prefab and cell
 * height for that tab. Changing activeTabId moves the selection marker and reloads the rows.
 * Whether the rare medal list has any entries decides between the three-button and four-button tab
 * bars, and with them the marker positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExchangeListParts : ListParts
{
	public GameObject selectedGo;
	public List<Document> exchangeDocuments;

	/// <summary>
	/// Index into exchangeDocuments: 0 items, 1 powerup items, 2 story units, 3 rare medal items.
	/// </summary>
	int _activeTabId = 0;
	public int activeTabId
	{
		get { return _activeTabId; }
		set
		{
			// Setting the tab that is already active does nothing, so a repeated click causes no
			// tween or reload.
			if (_activeTabId != value)
			{
				_activeTabId = value;
				UpdateButtonDisplay();
				UpdateContents();
			}
		}
	}

	protected override bool resetPositionWhenLoad { get { return true; } }

	public GameObject threeButtonGo;
	public GameObject fourButtonGo;

	bool isThreeButtonMode = true;

	void ClickButton1()
	{
		activeTabId = 0;
	}
	
	void ClickButton2()
	{
		activeTabId = 1;
	}
	
	void ClickButton3()
	{
		activeTabId = 2;
	}
	
	void ClickButton4()
	{
		activeTabId = 3;
	}

	public override IEnumerator OnPrepare()
	{
		// Writes the backing field rather than the property, so choosing the initial tab here
		// triggers no marker tween or reload before any data exists.
		_activeTabId = 0;
		
		if (page.pageMessage.data.ContainsKey("defaultTabId")) {
			// int.Parse throws if defaultTabId is not an integer.
			_activeTabId = int.Parse(page.pageMessage.data["defaultTabId"]);
		}
		yield break;
	}

	public override Document BeforeLoadListRows(Document _document)
	{
		// The list is rebuilt on every call, so the returned tab document comes from the latest
		// response.
		exchangeDocuments = new List<Document>();
		
		//0
		exchangeDocuments.Add(_document.doc("item_list"));
		//1
		exchangeDocuments.Add(_document.doc("powerup_item_list"));
		//2
		exchangeDocuments.Add(_document.doc("story_unit_list"));
		//3
		exchangeDocuments.Add(_document.doc("rare_medal_item_list"));
		
		//②三個ボタンか四個ボタンか、とかの表示の切り替えをここでしておく
		if (_document.doc("rare_medal_item_list").Count > 0) {
			isThreeButtonMode = false;
			
			threeButtonGo.SetActive(false);
			fourButtonGo.SetActive(true);
		}
		else {
			isThreeButtonMode = true;
			
			threeButtonGo.SetActive(true);
			fourButtonGo.SetActive(false);
		}
		
		UpdateButtonDisplay();
		
		// The sub-document for the current tab becomes the list that is loaded.
		return exchangeDocuments[activeTabId];
	}

	public override void LoadListRowsCore(Document _document, Document _rowOption)
	{
		//ここで切り分け
		
		if (activeTabId == 2) {
			
			rowPrefabNameKey = "unit_row_prefab_name";
			cellHeightKey = "unit_cell_height";
			
			InitDraggablePanel();
			base.LoadListRowsCore(_document, new Document());
			AfterGridReposition();
			
		}else{
			
			rowPrefabNameKey = "row_prefab_name";
			cellHeightKey = "cell_height";
			
			InitDraggablePanel();
			base.LoadListRowsCore(_document, _rowOption);
			AfterGridReposition();
		}
		
		return;
	}

	public void UpdateContents()
	{
		LoadListRows();
		ChangeRowsFadeInPanels(1f, true);
	}

	public void UpdateButtonDisplay()
	{
		float duration = 0.05f;
		selectedGo.SetActive(true);
		colliderGo.SetActive(true);
		
		switch (activeTabId) {
		case 0:
			// Each tab has one marker position per button layout, and tab 3 has only a single
			// position.
			if (isThreeButtonMode) {
				TweenPosition.Begin(selectedGo, duration, new Vector3(-95f, 29f, -1f));
			}
			else {
				TweenPosition.Begin(selectedGo, duration, new Vector3(-111f, 29f, -1f));
			}
			break;
		case 1:
			if (isThreeButtonMode) {
				TweenPosition.Begin(selectedGo, duration, new Vector3(-30f, 29f, -1f));
			}
			else {
				TweenPosition.Begin(selectedGo, duration, new Vector3(-57f, 29f, -1f));
			}
			break;
		case 2:
			//ここで切り分け
			if (isThreeButtonMode) {
				TweenPosition.Begin(selectedGo, duration, new Vector3(36f, 29f, -1f));
			}
			else {
				TweenPosition.Begin(selectedGo, duration, new Vector3(-2f, 29f, -1f));
			}
			break;
		case 3:
			TweenPosition.Begin(selectedGo, duration, new Vector3(52f, 29f, -1f));
			break;
		}
	}
	
}
