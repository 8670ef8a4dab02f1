/*
 * Holds everything a quest run needs, split out of a single execute response. ParseCore creates
 * fresh sub-documents, then sends each top-level key to its parser: quest, appear, help and
 * timezone tables, units, monsters, stories, tutorial help and boss tables. The reward properties
 * read straight from the appear table. GetEndpoint builds the server URL from the page message's
 * mode and data.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestExecuteDocument : Document
{
    public QuestDocument quest;
    public Document mainCharacterDocument;
    public AppearTableDocument appearTableDocument;
    public HelpTableDocument helpTableDocument;
    public Document timezoneTableDocument;

    public int clearCount;

    public StoryReadDocument beforeStory;
    public StoryReadDocument afterStory;

    public Dictionary<int, Document> unitDocuments = new Dictionary<int, Document>();
    public Dictionary<int, Document> monsterDocuments = new Dictionary<int, Document>();
    public List<string> assetNames = new List<string>();

    public Dictionary<int, List<Document>> battleBossDocuments = new Dictionary<int, List<Document>>();

    public Document tutorialHelp;

    /// <summary>
    /// Forwards to the appear table, so these work only after ParseCore has run; before that
    /// appearTableDocument is null.
    /// </summary>
    public Dictionary<int, int> powerupItemRewards
    {
        get
        {
            return appearTableDocument.powerupItemRewards;
        }
    }
    public Dictionary<int, int> seedRewards
    {
        get
        {
            return appearTableDocument.seedRewards;
        }
    }
    public Dictionary<int, int> skillRewards
    {
        get
        {
            return appearTableDocument.skillRewards;
        }
    }
    public int guildAssetRewards
    {
        get
        {
            return appearTableDocument.guildAssetRewards;
        }
    }
    public int gachaPointRewards
    {
        get
        {
            return appearTableDocument.gachaPointRewards;
        }
    }

    /// <summary>
    /// Timezone table keys are wave ids as strings, and a wave that is absent gives 0.
    /// </summary>
    public int GetTimezone(int _waveId)
    {
        return timezoneTableDocument.i(_waveId.ToString());
    }

    /// <summary>
    /// A wave with no boss entry gives a new empty list, never null.
    /// </summary>
    public List<Document> GetBattleBossDocuments(int _waveId)
    {
        if (!battleBossDocuments.ContainsKey(_waveId))
        {
            return new List<Document>();
        }
        return battleBossDocuments[_waveId];
    }

    public override void ParseCore(JSONObject _json)
    {
        // These five are recreated on each parse, so a key missing from the response leaves an
        // empty document rather than null; the stories and tutorial help are created only when
        // their key appears.
        quest = new QuestDocument();
        appearTableDocument = new AppearTableDocument();
        timezoneTableDocument = new Document();
        helpTableDocument = new HelpTableDocument();
        mainCharacterDocument = new Document();

        for (int i = 0; i < _json.Count; i++)
        {
            switch (_json.keys[i].ToString())
            {
                case "asset_names":
                    {
                        var json = _json.list[i];
                        foreach (JSONObject obj in json.list)
                        {
                            string _n = obj.str;
                            assetNames.Add(_n);
                        }
                    }
                    break;

                case "quest":
                    quest.Parse(_json.list[i]);
                    break;

                case "timezone_table":
                    timezoneTableDocument.Parse(_json.list[i]);
                    break;

                case "appear_table":
                    appearTableDocument.Parse(_json.list[i]);
                    break;

                case "help_table":
                    helpTableDocument.Parse(_json.list[i]);
                    break;

                case "units":
                    {
                        var json = _json.list[i];
                        for (int j = 0; j < json.Count; j++)
                        {
                            var doc = new Document();
                            doc.Parse(json.list[j]);
                            // Units are keyed by their position in the JSON, not by an id.
                            unitDocuments.Add(j, doc);
                        }
                    }
                    break;

                case "monsters":
                    {
                        var json = _json.list[i];
                        int _key;
                        for (int j = 0; j < json.Count; j++)
                        {
                            var doc = new Document();
                            doc.Parse(json.list[j]);
                            // Monsters are keyed by their JSON key, which must parse as an int.
                            _key = int.Parse(json.keys[j].ToString());
                            monsterDocuments.Add(_key, doc);
                        }
                    }
                    break;

                case "main_character":
                    mainCharacterDocument.Parse(_json.list[i]);
                    break;

                case "clear_count":
                    // Parses the value's JSON text, so it must be a plain integer.
                    clearCount = int.Parse(_json.list[i].ToString());
                    break;

                case "before_story":
                    beforeStory = new StoryReadDocument();
                    beforeStory.Parse(_json.list[i]);
                    break;

                case "after_story":
                    afterStory = new StoryReadDocument();
                    afterStory.Parse(_json.list[i]);
                    break;

                case "tutorial_help":
                    tutorialHelp = new Document();
                    tutorialHelp.Parse(_json.list[i]);
                    break;

                case "boss_appear_table":
                    {
                        var json = _json.list[i];
                        for (int j = 0; j < json.Count; j++)
                        {
                            // Boss wave keys must parse as ints, and each wave keeps its entries
                            // in JSON order.
                            int _key = int.Parse(json.keys[j].ToString());
                            var wave = new List<Document>();
                            JSONObject waveJson = json.list[j];
                            for (int k = 0; k < waveJson.Count; k++)
                            {
                                var doc = new Document();
                                doc.Parse(waveJson.list[k]);
                                wave.Add(doc);
                            }
                            battleBossDocuments.Add(_key, wave);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The parameter quest hides the QuestDocument field. bgm_name is read from this document's top
    /// level, and when bgm_overritable is absent it counts as true and the name goes through
    /// quest.GetOptionBgm.
    /// </summary>
    public string BgmName(Quest quest)
    {
        string _bgm = s("bgm_name");
        if (b("bgm_overritable", true))
        {
            return quest.GetOptionBgm(_bgm);
        }
        return _bgm;
    }

    public override string GetEndpoint(PageMessage _pageMessage)
    {
        string _endpoint;
        // Any mode other than quest, raid or battle falls through to the guild endpoint; data must
        // contain mode, and quest mode also uses id.
        if (_pageMessage.data["mode"] == "quest")
        {
            _endpoint = "/quests/execute/" + _pageMessage.data["id"] + ".json?";
        }
        else if (_pageMessage.data["mode"] == "raid")
        {
            _endpoint = "/raid_monsters/execute.json?";
        }
        // バトル
        else if (_pageMessage.data["mode"] == "battle")
        {
            _endpoint = "/battles/guild_quest_execute.json?";
        }
        // ギルド
        else
        {
            _endpoint = "/guilds/guild_quest_execute.json?";
        }
        string _params = string.Empty;
        // Every page message entry is appended unescaped as key=value& in dictionary order,
        // followed by the escaped original message; mode quest with id 12 gives the base URL plus
        // /quests/execute/12.json?mode=quest&id=12&page_message=...
        foreach (var _pair in _pageMessage.data)
        {
            _params += string.Format("{0}={1}&", _pair.Key, _pair.Value);
        }
        _params += string.Format("page_message={0}", WWW.EscapeURL(_pageMessage.originalStr));
        return Setting.getBaseURL() + _endpoint + _params;
    }

    public override string GetLocalEndpoint(PageMessage _pageMessage)
    {
        // An id of 3 gives quest3.
        return "quest" + _pageMessage.data["id"];
    }
}
