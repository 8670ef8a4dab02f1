/*
 * Gives three lazily built views of quest JSON: powerup settings, backgrounds and wave settings.
 * Each getter builds its dictionary on its first call and returns that same instance afterwards.
 * Parse never clears these fields, so a view built before another parse keeps the old data.
 */
using System.Collections.Generic;

public class QuestDocument : Document
{
    private Dictionary<int, Dictionary<string, string>> powerupConf;
    private Dictionary<int, WaveConf> waveConfs;
    private Dictionary<string, Document> background;

    public QuestDocument()
    {
    }

    /// <summary>
    /// パワーアップ設定のリストを取得
    /// </summary>
    /// <returns></returns>
    public Dictionary<int, Dictionary<string, string>> PowerupConf()
    {
        if (powerupConf != null)
        {
            return powerupConf;
        }

        // initialize
        powerupConf = new Dictionary<int, Dictionary<string, string>>();

        int _id;
        string __key, __val;
        JSONObject __json;
        Dictionary<string, string> __hash;
        JSONObject __j = j("powerup_conf");

        for (int j = 0; j < __j.Count; j++)
        {
            // Entry keys must parse as ints; each entry is rebuilt from its text, and every field
            // value is stored as the ToString text of its JSON value.
            _id = int.Parse(__j.keys[j].ToString());
            __json = new JSONObject(__j.list[j].ToString());
            __hash = new Dictionary<string, string>();

            for (int k = 0; k < __json.Count; k++)
            {
                __key = __json.keys[k].ToString();
                __val = __json.list[k].ToString();
                __hash.Add(__key, __val);
            }
            powerupConf.Add(_id, __hash);
        }
        return powerupConf;
    }
    /// <summary>
    /// バックグラウンドのリストを取得
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, Document> Background()
    {
        if (background != null)
        {
            return background;
        }

        // initialize
        background = new Dictionary<string, Document>();

        string __key;
        JSONObject __j = j("background");

        for (int j = 0; j < __j.Count; j++)
        {
            __key = __j.keys[j].ToString();
            // Keys stay strings, and each value is parsed again from its text into a Document.
            background.Add(__key, new Document(__j.list[j].ToString()));
        }

        return background;
    }

    public WaveConf GetWaveConf(int _id)
    {
        // Returns null for an unknown wave id instead of throwing.
        if (!GetWaveConf().ContainsKey(_id))
        {
            return null;
        }
        return GetWaveConf()[_id];
    }

    public Dictionary<int, WaveConf> GetWaveConf()
    {
        if (waveConfs != null)
        {
            return waveConfs;
        }

        // initialize
        waveConfs = new Dictionary<int, WaveConf>();
        JSONObject _j = j("wave_conf");
        for (int i = 0; i < _j.Count; i++)
        {
            // Uses the indexer, so a repeated key keeps the last entry instead of throwing.
            waveConfs[int.Parse(_j.keys[i].ToString())] = new WaveConf(new Document(_j.list[i].ToString()));
        }

        return waveConfs;
    }
}
