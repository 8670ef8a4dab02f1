/*
 * Fills one row of the raid list from a raid monster document: name, level with owner, point
 * gauge, icon and a countdown. A cleared raid gets a red cleared label and a disabled battle
 * button. Otherwise the countdown disables battle at expiry, and a "new" mark appears if the
 * player has not attacked. The row opens quest select or the members page for its own document.
 */
using UnityEngine;

public class RaidRow : MonoBehaviour, IPageComponent
{
	public Document document;

	public Raid raid;

	public void Init(Document _document, Raid _raid)
	{
		document = _document;
		raid = _raid;
		transform.Find("name").GetComponent<UILabel>().text = document.doc("monster").s("name");
		// Two lines in one label: the level with thousands separators, then the owner's user name.
		transform.Find("labelR").GetComponent<UILabel>().text = string.Format("{0}\n{1}", document.i("level").ToString("N0"), document.s("user_name"));
		// Gauge fill is point / max_point, for example 300 / 1200 = 0.25.
		transform.Find("Gauge/BarSprite").GetComponent<UISprite>().fillAmount = document.f("point") / document.f("max_point");
		transform.Find("Gauge/ValueLabel").GetComponent<UILabel>().text = document.l("point").ToString("N0");
		SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(this.SetTexture(document.s("icon_name"), transform.Find("icon").GetComponent<UITexture>()));
		if (document.l("point") <= 0)
		{
			transform.Find("time").GetComponent<UILabel>().text = Localization.instance.Get("RAID_CLEARED");
			transform.Find("time").GetComponent<UILabel>().color = new Color(1f, 0.28f, 0.28f);
			transform.Find("battle_button").GetComponent<UIImageButton>().isEnabled = false;
		}
		else
		{
			CountDownLabel _countDownLabel = transform.Find("time").GetComponent<CountDownLabel>();
			// When the countdown reaches 0 or below the label turns red and the battle button is
			// disabled.
			_countDownLabel.callback = delegate(long _timeDiff)
			{
				if (_timeDiff <= 0)
				{
					_countDownLabel.GetComponent<UILabel>().color = new Color(1f, 0.28f, 0.28f);
					transform.Find("battle_button").GetComponent<UIImageButton>().isEnabled = false;
				}
			};
			_countDownLabel.SetTime(document.l("expired_at"), Localization.instance.Get("RAID_TIME_EXPIRED"));
			// "attacked" defaults to true, so a document without the key shows no "new" mark.
			if (!document.b("attacked", true))
			{
				transform.Find("new").gameObject.SetActive(true);
			}
			transform.Find("battle_button").gameObject.SetActive(true);
		}
	}

	private void BattleClick()
	{
		// Stacks quest select with this row's raid id inside an escaped data path.
		string _url = "name=RaidQuestSelect&type=raid&method=Stack&additional_require_data_path=" + WWW.EscapeURL("/raid_monsters/show?id=" + document.s("id"));
		SingletonAppMonoBehaviour<Common>.instance.ShowPage(_url);
	}

	private void MemberClick()
	{
		// Opens RaidMembers stacked, passing this row's "member_option" document as page data.
		Document _member_option = document.doc("member_option");
		string _url = "name=RaidMembers&method=Stack";
		PageMessage pageMessage = new PageMessage(_url);
		SingletonAppMonoBehaviour<Common>.instance.ShowPage(pageMessage, _member_option);
	}
}
