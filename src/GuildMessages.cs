/// <summary>
/// Wraps one server message document in flat fields, filling each missing key with an empty string,
/// zero or false. It derives display rules from those fields: whether help is asked, whether the
/// sender is the local user, the message's age and its colour tag. HelpMessage keeps only a sender
/// name and a nested unit document.
/// </summary>
public class Message
{
	public string id;
	public string type;
	public string text;
	public string smallText;
	public string unitId;
	public string userId;
	public string helpId;
	public string raidId;
	public string addition;
	public string writerName;
	public string writerIconName;
	public string stamp;
	public int helpedAt;
	public int createdAt;
	public bool isPrivate;
	public bool shown;
	public bool guildTopShown;

	public Message (string _type, Document _doc)
	{
		type = _type;
		id = _doc.s ("id", string.Empty);	
		text = _doc.s ("text", string.Empty);
		userId = _doc.s ("user_id", string.Empty);
		helpId = _doc.s ("help_id", string.Empty);
		raidId = _doc.s ("raid_id", string.Empty);
		addition = _doc.s ("addition", string.Empty);
		smallText = _doc.s ("small_text", string.Empty);
		unitId = _doc.s ("unit_id", string.Empty);
		writerName = _doc.s ("user_name", string.Empty);
		helpedAt = _doc.i ("helped_at", 0);
		createdAt = _doc.i ("created_at", 0);
		isPrivate = _doc.b ("private", false);
		stamp = _doc.s ("stamp", string.Empty);
		shown = false;
		guildTopShown = false;
	}

	public bool IsRaidHelpRequired()
	{
		return raidId != string.Empty;
	}

	public bool IsHelpRequired ()
	{
		return helpId != string.Empty;
	}

	public bool IsMine()
	{
		// Counts as own when the sender matches either the device UUID or the id of the cached
		// "user" document.
		return UserInfo.Instance.UUID == userId || userId == Common.instance.cache.Get("user").s("id", string.Empty);
	}

	public int DiffFromCreatedAt ()
	{
		return (int)Common.GetServerTime () - createdAt;
	}

	public bool ShouldPlaySE ()
	{
		// Sound plays only for user and guild comments from others whose age on the server clock
		// is at most 20. For example, created at 1000 with now 1015 gives 15, so it plays.
		return (type == "user_comment" || type == "guild_comment") && !IsMine () && !(DiffFromCreatedAt () > 20);
	}

	public string NicedCreatedAt ()
	{
		return Common.NiceTime (DiffFromCreatedAt ());
	}

	public string ColorTag ()
	{
		// A help request takes the help colour whatever its type.
		if (IsHelpRequired ()) {
			return "ff3377";
		}
		switch (type) {
			case "guild_comment":
				return "008bd1";
			case "community_comment":
				return "f27900";
			default:
				return "46382f";
		}
	}
}

public class HelpMessage
{
	public Document document;
	public string userName;
	public HelpMessage (Document _doc)
	{
		userName = _doc.s ("user_name", string.Empty);
		document = _doc.doc ("help_user_unit");
	}
}
