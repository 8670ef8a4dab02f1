/*
 * Manages the secondary story list used in "unit" mode, together with a filter/sorter component on
 * the same list. The list starts hidden, and StoryButtonsListComponent switches it with ShowList
 * and HideList. The first ShowList loads cached stories entry "3"; later calls only refresh
 * existing pieces. Row clicks use the row config that the other component currently has on its
 * list.
 */
using UnityEngine;


public class StorySelectButtonsListComponent : ButtonsListComponentBase
{
	MultiFilterAndSorterButtonListComponent multiFilter_ = null;
	MultiFilterAndSorterButtonListComponent multiFilter
	{
		get
		{
			if(multiFilter_ == null)
			{
				// If several components match, the last one wins; ShowList and HideList expect at
				// least one.
				foreach(var component in list.components)
				{
					if(component is MultiFilterAndSorterButtonListComponent)
					{
						multiFilter_ = (MultiFilterAndSorterButtonListComponent)component;
					}
				}
			}
			return multiFilter_;
		}
	}

	public int RowsCount
    {
        get
        {
            if(((StorySelectListParts)list).document != null)
            {
                return ((StorySelectListParts)list).document.Count;
            }
            // Falls back to the same cached document that the first ShowList loads, so the count
            // is right before the list is first shown.
            return Common.instance.cache.Get("stories").doc("3").Count;
        }
    }

	StoryButtonsListComponent otherButtonListComponent_ = null;
	StoryButtonsListComponent otherButtonListComponent
	{
		get
		{
			if(otherButtonListComponent_ == null)
			{
				otherButtonListComponent_ = list.page.transform.GetComponentInChildren<StoryButtonsListComponent>();
			}
			return otherButtonListComponent_;
		}
	}

	void Initialize()
    {
		list.ResetPosition();
    }


    public override void OnLoadOption()
    {
        HideList();
    }


	public override void OnPrepareReshow()
    {

    }


	public override void AfterLoadListRows()
	{

	}


	public void ShowList()
	{
		list.gameObject.SetActive(true);
		multiFilter.gameObject.SetActive(true);

		StorySelectListParts listParts = (StorySelectListParts)list;

		// The document is null only before the first show, so rows load once and later shows just
		// update each piece's contents.
		if(listParts.document == null)
		{
			listParts.document = Common.instance.cache.Get("stories").doc("3");
			listParts.LoadListRows();
		}
		else
		{
			foreach(var albumListRow in listParts.albumListRows.Values)
			{
				foreach(var pieceListRow in albumListRow.pieceLists)
				{
					pieceListRow.UpdateContents();
				}
			}
		}
	}
	

	public void HideList()
	{
		list.gameObject.SetActive(false);
		multiFilter.gameObject.SetActive(false);
	}
	

    public override bool RowClick(ListRowBase _row)
    {
		// In unit mode the other list's rowConfigKey is "story_row_config", so clicks here behave
		// like second-level story clicks there.
		StoryListParts listParts = (StoryListParts)(otherButtonListComponent.list);

		this.CreateMessageAndShowPage(listParts.option.doc(listParts.rowConfigKey).doc("RowClick"), Common.instance, _row.document, this);
	 
        return false;
    }
}
