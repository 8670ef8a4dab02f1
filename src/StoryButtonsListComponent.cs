/*
 * Drives a story browsing screen through a string `mode`. "quest1" and "event1" list chapters from
 * the cached "chapters" document. "quest2" and "event2" list the stories of the chapter picked one
 * step earlier. "unit" hides this list and shows the sibling StorySelectButtonsListComponent
 * instead. Tab buttons, the back button, row clicks, load and reshow all set `mode` first and then
 * call OnModeChanged, which applies it. `selectedDocument` carries the clicked chapter from
 * RowClick into the second-level modes.
 */
using UnityEngine;


public class StoryButtonsListComponent : ButtonsListComponentBase
{
	public UIImageButton questButton;
	public UIImageButton unitButton;
	public UIImageButton eventButton;
	public UIImageButton backButton;
	public UILabel noRecordLabel;

	/// <summary>
	/// Chapter row clicked in quest1 or event1; quest2 and event2 read its "id" to pick the
	/// matching sub-document of `storiesDocument`.
	/// </summary>
	Document selectedDocument;
	Document chaptersDocument;
	Document storiesDocument;



	StorySelectButtonsListComponent otherButtonListComponent_ = null;
	/// <summary>
	/// Finds the sibling list component under the same page once and caches it; while none is
	/// found, every access searches again.
	/// </summary>
	StorySelectButtonsListComponent otherButtonListComponent
	{
		get
		{
			if(otherButtonListComponent_ == null)
			{
				otherButtonListComponent_ = list.page.transform.GetComponentInChildren<StorySelectButtonsListComponent>();
			}
			return otherButtonListComponent_;
		}
	}

    public override void OnLoadOption()
    {
        if (list.page.pageMessage.data.ContainsKey("mode"))
        {
            mode = list.page.pageMessage.data["mode"];
        }
        else
        {
            mode = "quest1";
        }
        // Both caches are read before OnModeChanged because every mode except "unit" indexes one
        // of them.
        chaptersDocument = Common.instance.cache.Get("chapters");
        storiesDocument = Common.instance.cache.Get("stories");
        OnModeChanged();
    }

	public override void OnPrepareReshow()
	{
		OnModeChanged();
	}

    public override void OnModeChanged()
    {
		StoryListParts listParts = (StoryListParts)list;
		// Chooses which list the no-record label counts: this list when true, the sibling list
		// when false.
		bool isRecordCheck = true;

		switch(mode)
		{
			case "quest1":
			{
				((StoryListParts)list).gameObject.SetActive(true);
				
				if(otherButtonListComponent != null)
				{
					otherButtonListComponent.HideList();
				}

				backButton.gameObject.SetActive(false);
				SetButtonState(questButton, true, false);
				SetButtonState(unitButton, true, true);
				SetButtonState(eventButton, true, true);
				// RowClick later reads this key to find the click settings, so each mode must set
				// it even when no rows are reloaded.
				listParts.rowConfigKey = "chapter_row_config";
				listParts.document = chaptersDocument.doc("quest");
				listParts.LoadListRows();
				listParts.InitDraggablePanel();
				break;
			}
			case "unit":
			{
				((StoryListParts)list).gameObject.SetActive(false);

				if(otherButtonListComponent != null)
				{
					otherButtonListComponent.ShowList();
				}

				backButton.gameObject.SetActive(false);
				SetButtonState(questButton, true, true);
				SetButtonState(unitButton, true, false);
				SetButtonState(eventButton, true, true);
				listParts.rowConfigKey = "story_row_config";
				isRecordCheck = false;
				break;
			}
			case "event1":
			{
				((StoryListParts)list).gameObject.SetActive(true);
				
				if(otherButtonListComponent != null)
				{
					otherButtonListComponent.HideList();
				}
				
				backButton.gameObject.SetActive(false);
				SetButtonState(questButton, true, true);
				SetButtonState(unitButton, true, true);
				SetButtonState(eventButton, true, false);
				listParts.rowConfigKey = "chapter_row_config";
				listParts.document = chaptersDocument.doc("event");
				listParts.LoadListRows();
				listParts.InitDraggablePanel();
				break;
			}
			case "quest2":
			case "event2":
			{
				((StoryListParts)list).gameObject.SetActive(true);

				if(otherButtonListComponent != null)
				{
					otherButtonListComponent.HideList();
				}
				
				// The tab buttons are left as quest1 or event1 set them. InitDraggablePanel is not
				// called here, so RowClick calls it after this method returns.
				backButton.gameObject.SetActive(true);
				listParts.rowConfigKey = "story_row_config";
				// The stories sub-document is keyed by the chapter id, so a chapter with "id" "5"
				// shows storiesDocument.doc("5").
				listParts.document = storiesDocument.doc(selectedDocument.s("id", string.Empty));
				listParts.LoadListRows();
				break;
			}
		}
		
		if(isRecordCheck)
		{
			// The label is shown only when the reloaded list has zero rows.
			noRecordLabel.gameObject.SetActive(list.rows.Count <=0);
		}
		else if(otherButtonListComponent != null)
		{
			// In unit mode the label follows the sibling's RowsCount, which has a value even
			// before that list is first loaded.
			noRecordLabel.gameObject.SetActive(otherButtonListComponent.RowsCount <= 0);
		}
		else
		{
			noRecordLabel.gameObject.SetActive(false);
		}
    }


    /// <summary>
    /// First-level clicks drill into the chapter's stories, and second-level clicks open a page.
    /// Unit-mode clicks are left to the sibling component. The method returns false in every case.
    /// </summary>
    public override bool RowClick(ListRowBase _row)
    {
		StoryListParts listParts = (StoryListParts)list;
		
		switch(mode)
		{
			case "quest1":
			{
				selectedDocument = _row.document;
				mode = "quest2";
				OnModeChanged();
				// Needed because the quest2/event2 branch of OnModeChanged reloads rows without
				// resetting the draggable panel.
				listParts.InitDraggablePanel();
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-1", 1.0f, 0.0f, 1.0f);
				break;
			}
			case "event1":
			{
				selectedDocument = _row.document;
				mode = "event2";
				OnModeChanged();
				listParts.InitDraggablePanel();
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-1", 1.0f, 0.0f, 1.0f);
				break;
			}
			case "unit":
			{
				break;
			}
			case "quest2":
			case "event2":
			{
				// Opens the page described by the "RowClick" entry of the current row config and
				// passes it the clicked story's document.
				this.CreateMessageAndShowPage(listParts.option.doc(listParts.rowConfigKey).doc("RowClick"), Common.instance, _row.document, this);
				break;
			}
		}
	 
        return false;
    }


    public override bool RowLongPress(ListRowBase _row)
    {
        return false;
    }


    void QuestButton()
    {
        mode = "quest1";
        OnModeChanged();
	}

		
	void UnitButton()
    {
        mode = "unit";
        OnModeChanged();
    }

	
	void EventButton()
	{
        mode = "event1";
        OnModeChanged();
	}


    void BackButton()
    {
		// Back only leads out of the second level; in the other modes it does nothing.
		switch(mode)
		{
			case "quest2":
			{
				mode = "quest1";
				OnModeChanged();
				break;
			}
			case "event2":
			{
				mode = "event1";
				OnModeChanged();
				break;
			}
		}
    }
}
