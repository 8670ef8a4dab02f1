/*
 * Fills a guild's profile page with its name, recruiting text, master, equipment levels, rank,
 * member count and rating. OnPrepare waits for the page's required data and picks the guild. It
 * then finds the guild's search index in the cache or fetches it from the server before SetInfo
 * writes the labels.
 */
using UnityEngine;
using System.Collections;

public class GuildDescription :PageBase
{
	[SerializeField]
	private UILabel GuildNameLabel;
	
	[SerializeField]
	private UILabel DescriptionLabel;
	
	[SerializeField]
	private UILabel MasterNameLabel;
	
	[SerializeField]
	private UILabel AssetHpLabel;
	
	[SerializeField]
	private UILabel AssetSpLabel;
	
	[SerializeField]
	private UILabel RankLabel;
	
	[SerializeField]
	private UILabel MemberLabel;
	
	[SerializeField]
	private UILabel AssetTaghnessLabel;
	
	[SerializeField]
	private UILabel AssetAtLabel;
	
	[SerializeField]
	private UILabel RatingLabel;

	public override IEnumerator OnPrepare()
	{
		// Waits frame by frame until the required data has arrived.
		while( true != requireDataLoaded ){
			yield return 0;
		}
		Document guild = null;
		
		// The guild comes from the guild_temp cache entry unless the page message carries
		// useAdditionalOption, in which case additionalOption is used.
		if (!pageMessage.data.ContainsKey("useAdditionalOption")) {
			// ランダムでギルド(pages/0024)
			guild= common.cache.Get( "guild_temp" );
		}
		else {
			// ギルド（pages/0027）
			guild = additionalOption;
		}
		
		Document search_index = common.cache.FindByKey( "temp_search_indexes", "guild_id", guild.s("id") );
		if( search_index.json.type == JSONObject.Type.NULL ){
			// temp_search_index_がない！キャッシュから消された可能性！
			string _url = Setting.getBaseURL() + "/guilds/show?with_search_index=true&id=" + guild.s("id");
			// データ取得
			yield return JSONRequester.GetFromServer( _url, delegate( JSONObject _json ){
				// レスポンスを解析
				common.ResponseFilter( _json, false, true );
				// The fetched index is read back from the cache after the response has been
				// filtered, and the labels are filled only inside this callback.
				search_index = common.cache.Get( "search_index_temp" );
				SetInfo(guild, search_index);
			} );
		}else{
			SetInfo(guild, search_index);
		}
	}
	
	void SetInfo( Document guild, Document search_index ){
		GuildNameLabel.text = guild.s("name");
		DescriptionLabel.text = search_index.s("recruit_text");
		MasterNameLabel.text = guild.s("master_name");
		AssetHpLabel.text = string.Format("{0}", guild.Traverse("equipments", "hp","current","level"));
		AssetSpLabel.text = string.Format("{0}", guild.Traverse("equipments", "sp","current","level"));
		RankLabel.text = common.cache.Enum( "guild_rank", guild.s("rank_id"), "name" );
		// The member count is the number of entries in users_map, shown against a fixed 20.
		MemberLabel.text = string.Format("{0}/20人", guild.doc("users_map").Count);
		AssetTaghnessLabel.text = string.Format("{0}", guild.Traverse("equipments", "taghness","current","level"));
		AssetAtLabel.text = string.Format("{0}", guild.Traverse("equipments", "at","current","level"));
		// N0 adds group separators and drops decimals, e.g. 12345 becomes 12,345 under an English
		// culture.
		RatingLabel.text = guild.i("rating").ToString("N0");
	}
}
