/*
 * Picks guilds, taken as the elements of an array through the base array parsing, and condition
 * out of the JSON and ignores other keys; either field keeps its previous value, null on a new
 * instance, when its key is absent.
 */
using System.Collections.Generic;

public class BattleDocument : Document
{
    public List<Document> guilds;
    public Document condition;

    public BattleDocument() : base()
    {
    }

    public override void ParseCore(JSONObject _json)
    {
        for (int i = 0; i < _json.Count; i++)
        {
            switch (_json.keys[i].ToString())
            {
                case "guilds":
                    guilds = new Document(_json.list[i]).docList;
                    break;

                case "condition":
                    condition = new Document(_json.list[i]);
                    break;
            }
        }
    }
}
