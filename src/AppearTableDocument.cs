/*
 * Parses a wave table keyed by wave id into per-wave entry documents, and tallies the rewards
 * those entries carry while doing so. ParseCore walks each wave and wraps every entry as a
 * Document tagged with its own key as ms. Entries that have an id are counted per wave and passed
 * to SetReward, which adds to the five reward totals.
 */
using System.Collections.Generic;

public class AppearTableDocument : Document
{
    public int guildAssetRewards = 0;
    public int gachaPointRewards = 0;

    public int LastWaveId;
    // Key1 波、Key2 モンスター
    public Dictionary<int, Dictionary<int, Document>> WaveTable = new Dictionary<int, Dictionary<int, Document>>();

    public Dictionary<int, int> WaveMonsterCounts = new Dictionary<int, int>();

    public Dictionary<int, int> powerupItemRewards = new Dictionary<int, int>();
    public Dictionary<int, int> seedRewards = new Dictionary<int, int>();
    public Dictionary<int, int> skillRewards = new Dictionary<int, int>();

    public AppearTableDocument() : base()
    {
    }

    public override void ParseCore(JSONObject json)
    {
        // Reward totals are reset on every parse, so they describe only the table parsed most
        // recently.
        powerupItemRewards = new Dictionary<int, int>();
        seedRewards = new Dictionary<int, int>();
        skillRewards = new Dictionary<int, int>();
        guildAssetRewards = 0;
        gachaPointRewards = 0;

        int waveId;
        JSONObject wave;
        for (int i = 0; i < json.Count; i++)
        {
            // Wave keys must be integer strings, or int.Parse throws.
            waveId = int.Parse(json.keys[i].ToString());
            wave = json.list[i];
            int j = 0;
            var monsters = new Dictionary<int, Document>();
            for (int k = 0; k < wave.Count; k++)
            {
                var monster = new Document();
                monster.Parse(wave.list[k]);
                // The entry's own key is kept as the int field ms, while the dictionary key is the
                // entry's position k.
                monster.AddField("ms", int.Parse(wave.keys[k].ToString()));
                monsters.Add(k, monster);

                // Only entries with an id are counted and give rewards; a wave of three entries
                // where one lacks id gets a count of 2.
                if (monster.has("id"))
                {
                    j++;
                    SetReward(monster);
                }
            }
            WaveTable.Add(waveId, monsters);
            WaveMonsterCounts.Add(waveId, j);
            // Ends as the key of the last wave in the JSON's key order, which is not necessarily
            // the largest id.
            LastWaveId = waveId;
        }
    }

    /// <summary>
    /// Seed, skill and item rewards count how often each item id occurs, so two seed rewards with
    /// id 5 make seedRewards[5] equal 2. guild_asset and gacha_point add their count field instead.
    /// Any other key is ignored.
    /// </summary>
    private void SetReward(Document _monster)
    {
        if (_monster.has("rewards"))
        {
            int count = 0, itemId = 0;
            foreach (Document _rewardMonster in _monster.docs("rewards"))
            {
                switch (_rewardMonster.s("key", string.Empty))
                {
                    case "seed":
                        itemId = _rewardMonster.i("id");
                        if (!seedRewards.ContainsKey(itemId))
                        {
                            seedRewards.Add(itemId, 0);
                        }
                        seedRewards[itemId]++;
                        break;

                    case "skill":
                        itemId = _rewardMonster.i("id");
                        if (!skillRewards.ContainsKey(itemId))
                        {
                            skillRewards.Add(itemId, 0);
                        }
                        skillRewards[itemId]++;
                        break;

                    case "item":
                        itemId = _rewardMonster.i("id");
                        if (!powerupItemRewards.ContainsKey(itemId))
                        {
                            powerupItemRewards.Add(itemId, 0);
                        }
                        powerupItemRewards[itemId]++;
                        break;

                    case "guild_asset":
                        count = _rewardMonster.i("count");
                        guildAssetRewards += count;
                        break;

                    case "gacha_point":
                        count = _rewardMonster.i("count");
                        gachaPointRewards += count;
                        break;
                }
            }
        }
    }
}
