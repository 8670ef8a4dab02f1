/*
 * Shows a modal that lets the player ask their guild or the community for help with their current
 * raid monster, and keeps the calling coroutine waiting until the modal is done. Show reads the
 * monster from the cache, resets state and disables buttons that can't be used. Each button sends
 * one server request and, on success, stores the monster id in PlayerPrefs, then either closes the
 * modal or refreshes the buttons. The shared posted flag drops clicks while a request is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RaidHelpModal : MonoBehaviour 
{
	public GameObject overlayGo;
	public Action callback;

	bool posted;
	public Document myRaidMonster;
	bool raidHelpModalShown;
	public IEnumerator Show(){
		
		myRaidMonster = Common.instance.cache.Get("my_raid_monster");
		posted = false;
		raidHelpModalShown = true;
		UpdateButtonCondition();
		Common.instance.TweenZoomIn(gameObject, overlayGo, null);
	
		// Yields each frame until OnCloseClicked or any server response clears the flag, so a
		// caller yielding on Show resumes only then.
		while(raidHelpModalShown){
			yield return 0;
		}
	}
	
	void UpdateButtonCondition()
	{
		// With no guild_id the default empty string matches, so the guild button is disabled.
		if (Common.instance.user.s ("guild_id", string.Empty) == string.Empty)
		{
			transform.Find("Panel/ButtonPanel/GuildButton").GetComponent<UIImageButton> ().isEnabled = false;
		}
		if (HasGuildHelpCalled ())
		{
		        transform.Find("Panel/ButtonPanel/GuildButton").GetComponent<UIImageButton> ().isEnabled = false;
		}

		if (HasCommunityTopicsHelpCalled ())
		{
		       transform.Find("Panel/ButtonPanel/CommunityButton").GetComponent<UIImageButton> ().isEnabled = false;
		}
	}

	bool HasCommunityTopicsHelpCalled()
	{
		// Compares against the id saved after a successful community call; with no monster id and
		// no saved value both sides are empty, so this reports true.
		return myRaidMonster.s("id", string.Empty) == PlayerPrefs.GetString ("communityTopicsHelpCallRaidMonsterId");
	}

	bool HasGuildHelpCalled()
	{
		return myRaidMonster.s("id", string.Empty) == PlayerPrefs.GetString ("guildHelpCallRaidMonsterId");
	}

	public Document document;
	void OnCloseClicked()
	{
		Common.instance.TweenZoomOut(gameObject, overlayGo, null);
		raidHelpModalShown = false;
	}

	void OnGuildButtonClicked()
	{
		if (posted)
		{
			return;
		}
		posted = true;

		string _url = Setting.getBaseURL() + "/raid_monsters/call_help?raid_help_type=guild";
		Common.instance.TouchDisable ();
		JSONRequester.GetFromServer (_url, (JSONObject _json) =>
			{
				Common.instance.TouchEnable();
				document = new Document(_json);
				Common.instance.ResponseFilter(document, false, true);

				raidHelpModalShown = false;
				if (document.has("success"))
				{
					// Persisted so the button stays disabled for this monster when the modal is
					// opened again.
					PlayerPrefs.SetString ("guildHelpCallRaidMonsterId", myRaidMonster.s("id", string.Empty));
					// Both kinds of help are now called, so nothing is left to press.
					if (HasCommunityTopicsHelpCalled ())
					{
						OnCloseClicked ();
					}
					else
					{
						UpdateButtonCondition ();
					}
				}	
				if (callback != null) 
				{
					callback ();
				}

				// Cleared only inside the response, so while a request is unanswered both buttons
				// ignore clicks.
				posted = false;
			}
		);
	}
	
	void OnCommunityButtonClicked()
	{
		if (posted)
		{
			return;
		}
		posted = true;
		string _url = Setting.getBaseURL()+"/raid_monsters/call_help?raid_help_type=community_topic";
		Common.instance.TouchDisable ();
		JSONRequester.GetFromServer(_url, (JSONObject _json) =>{
			Common.instance.TouchEnable();
			document = new Document(_json);
			Common.instance.ResponseFilter(document, false, true);

			raidHelpModalShown = false;
			if (document.has("success"))
			{
				PlayerPrefs.SetString ("communityTopicsHelpCallRaidMonsterId", myRaidMonster.s("id", string.Empty));
				// Close when the guild call is also done, or when the player has no guild and its
				// button is disabled anyway.
				if (HasGuildHelpCalled () || Common.instance.user.s ("guild_id", string.Empty) == string.Empty)
				{
					OnCloseClicked ();
				}
				else
				{
					UpdateButtonCondition ();
				}
			}
			
			if (callback != null)
			{
				callback ();
			}

			posted = false;
		});
	}
}
