/*
 * Plays a story page in a StoryViewer placed under HUD6. OnPrepare picks the story source from
 * page message flags: a debug file, the before or after story held in the quest execute pool, or a
 * story loaded by id. OnShow sets the header and polls until the viewer ends. The end fires
 * OnStoryEnd, may close the page while offering the chapter's next story, and after a before-story
 * continues to the Quest page.
 */
using System;
using System.Collections;
using UnityEngine;

public class Story : PageBase
{
	public StoryViewer storyViewer;

	/// <summary>
	/// Set once the viewer has ended; ClosePage looks for a next story only when this is true.
	/// </summary>
	private bool readStory;

	public bool IsAfterStory()
	{
		return pageMessage.data.ContainsKey("afterStory");
	}

	public override IEnumerator OnPrepare()
	{
		StoryReadDocument _storyReadDocument = new StoryReadDocument();
		// Debug path: it parses a static test file, then polls every 0.1 s until the document is
		// prepared.
		if (pageMessage.data.ContainsKey("DebugStory"))
		{
			yield return JSONRequester.GetStaticFileFromServer(Setting.getBaseURL() + "/teststory.json", delegate(JSONObject j)
			{
				_storyReadDocument.Parse(j);
			});
			while (!_storyReadDocument.IsPrepared())
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
		else if (pageMessage.data.ContainsKey("beforeStory"))
		{
			// The before-story is taken from the quest pool; the pool is kept because
			// PollingStoryViewrPartsEnd later needs its quest.
			_storyReadDocument = SingletonAppMonoBehaviour<Common>.instance.questExecuteDocumentPool.beforeStory;
		}
		else if (IsAfterStory())
		{
			_storyReadDocument = SingletonAppMonoBehaviour<Common>.instance.questExecuteDocumentPool.afterStory;
			// The pool is set to null once its after-story has been taken.
			SingletonAppMonoBehaviour<Common>.instance.questExecuteDocumentPool = null;
		}
		else
		{
			// Default path: the story is loaded by the "id" entry, then polled every 0.1 s until
			// prepared.
			string _storyId = pageMessage.data["id"];
			_storyReadDocument.Load(new PageMessage("id=" + _storyId), dataLocation, false);
			while (!_storyReadDocument.IsPrepared())
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
		UnityEngine.Transform _parent = common.transform.Find("HUD6");
		storyViewer = common.CreateStoryViewer(_parent, true);
		storyViewer.asSkipPrevButton = true;
		storyViewer.Prepare(_storyReadDocument);
		// The close button is shown only when the message has "withCloseButton".
		if (pageMessage.data.ContainsKey("withCloseButton"))
		{
			storyViewer.closeButtonGo.SetActive(true);
		}
		else
		{
			storyViewer.closeButtonGo.SetActive(false);
		}
		// OnPrepare finishes only after the viewer reports it is prepared.
		yield return StartCoroutine(storyViewer.WaitForPrepared());
	}

	public override IEnumerator OnShow()
	{
		// Before and after stories hide the back button and title. A "title" entry shows back and
		// sets the title; otherwise the header is left as it is.
		if (pageMessage.data.ContainsKey("beforeStory"))
		{
			common.header.HideBackButton();
			common.header.HideTitleLabel();
		}
		else if (pageMessage.data.ContainsKey("afterStory"))
		{
			common.header.HideBackButton();
			common.header.HideTitleLabel();
		}
		else if (pageMessage.data.ContainsKey("title"))
		{
			common.header.ShowBackButton();
			common.header.UpdateTitleLabel(pageMessage.data["title"]);
		}
		storyViewer.ShowByManual();
		StartCoroutine("PollingStoryViewrPartsEnd");
		yield break;
	}

	/// <summary>
	/// Checks every 0.1 s whether the viewer has ended. Both the "autoDestroy" and "beforeStory"
	/// branches can run.
	/// </summary>
	private IEnumerator PollingStoryViewrPartsEnd()
	{
		while (!storyViewer.IsEnd())
		{
			yield return new WaitForSeconds(0.1f);
		}
		readStory = true;
		ExecCallback("OnStoryEnd", null);
		if (pageMessage.data.ContainsKey("autoDestroy"))
		{
			ClosePage();
		}
		if (pageMessage.data.ContainsKey("beforeStory"))
		{
			SingletonAppMonoBehaviour<Common>.instance.questExecuteDocumentPool.beforeStory = null;
			// For example quest id 12 with difficulty_id 2 and a "record" entry gives
			// "...&id=12&difficulty_id=2&record=true".
			string _message = "name=Quest&base=Quest/Quest&mode=quest&ignoreUpdate=true&id=" + SingletonAppMonoBehaviour<Common>.instance.questExecuteDocumentPool.quest.s("id");
			if (SingletonAppMonoBehaviour<Common>.instance.questExecuteDocumentPool.quest.has("difficulty_id"))
			{
				_message = _message + "&difficulty_id=" + SingletonAppMonoBehaviour<Common>.instance.questExecuteDocumentPool.quest.s("difficulty_id");
			}
			if (pageMessage.data.ContainsKey("record"))
			{
				_message += "&record=true";
			}
			common.ShowPage(_message);
		}
	}

	/// <summary>
	/// Reruns prepare and show on this page after pageMessage has been replaced;
	/// isDestoryChildActress is false only during that rerun.
	/// </summary>
	private IEnumerator ReshowStory()
	{
		storyViewer.isDestoryChildActress = false;
		yield return SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(OnPrepare());
		yield return SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(OnShow());
		storyViewer.isDestoryChildActress = true;
		yield return false;
	}

	/// <summary>
	/// Finds the next story before closing. A "next_story_id" on the current story wins, even when
	/// it leads to no next story; otherwise the story after it in list order is used. A next story
	/// leads to a yes/no prompt, and every other case closes and goes back.
	/// </summary>
	private void ClosePage()
	{
		string _nextStoryId = string.Empty;
		if (readStory && pageMessage.data.ContainsKey("read_next") && pageMessage.data.ContainsKey("chapter_id"))
		{
			Document _storyChapter = SingletonAppMonoBehaviour<Common>.instance.cache.Get("stories").doc(pageMessage.data["chapter_id"]);
			System.Collections.Generic.List<Document> _stories = new System.Collections.Generic.List<Document>(_storyChapter.docList);
			// Chapter "3" keeps its cached order; other chapters are sorted by ascending
			// "order_num".
			if (pageMessage.data["chapter_id"] != "3")
			{
				_stories.Sort(delegate(Document a, Document b)
				{
					return a.i("order_num") - b.i("order_num");
				});
			}
			bool _flag = false;
			// For example, with order_num 1, 2, 3 and the current story at 2 without
			// "next_story_id", _flag is set and the story at 3 is chosen.
			foreach (Document _doc in _stories)
			{
				if (_flag)
				{
					_nextStoryId = _doc.s("id");
					break;
				}
				if (_doc.s("id") == pageMessage.data["id"])
				{
					if (_doc.has("next_story_id"))
					{
						if (_doc.s("next_story_id") != null)
						{
							_nextStoryId = _doc.s("next_story_id");
						}
						break;
					}
					_flag = true;
				}
			}
		}
		if (_nextStoryId != string.Empty)
		{
			Modal _modal = SingletonAppMonoBehaviour<Common>.instance.modal;
			Document _nextStory = SingletonAppMonoBehaviour<Common>.instance.cache.Get("stories").doc(pageMessage.data["chapter_id"]).docList.Find((Document _doc) => _doc.s("id") == _nextStoryId);
			// A next id that matches no story in the chapter closes the page instead of prompting.
			if (_nextStory == null || _nextStory.Count <= 0)
			{
				common.CurrentPageCloseAndBack();
				return;
			}
			string _contents = _nextStory.s("title");
			if (_nextStory.s("sub_title") != string.Empty)
			{
				// A sub title is put before the title, separated by one space.
				_contents = _nextStory.s("sub_title") + " " + _contents;
			}
			_modal.ShowYesNoModal(Localization.instance.Get("C_STORY_TITLE_STORY_CONF"), string.Format(Localization.instance.Get("C_STORY_INFO_STORY_CONF"), _contents), delegate
			{
				// Yes replaces pageMessage with an auto-destroying read_next story built from the
				// next story's extra message, then reruns prepare and show behind a wipe.
				string _url = "name=Story&base=Common/Pages/Story&method=Stack&autoDestroy=true&read_next=true&" + _nextStory.s("story_read_additional_message");
				pageMessage = new PageMessage(_url);
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(SingletonAppMonoBehaviour<Common>.instance.wipe.Show(ReshowStory()));
			}, delegate
			{
				common.CurrentPageCloseAndBack();
			});
		}
		else
		{
			common.CurrentPageCloseAndBack();
		}
	}

	public override void OnClose()
	{
		// The viewer is terminated only for auto-destroy pages that have not already destroyed it.
		if (!storyViewer.hasBeenDestroyed && pageMessage.data.ContainsKey("autoDestroy"))
		{
			storyViewer.Terminate();
		}
	}
}
