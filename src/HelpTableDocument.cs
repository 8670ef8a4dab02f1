/*
 * Builds the same wave-to-entry table as the appear table but counts neither monsters nor rewards:
 * every wave key must parse as an int, and entries are indexed by position and tagged with their
 * own key as ms.
 */
using System.Collections.Generic;

public class HelpTableDocument : Document
{
    // Key1 波、Key2 モンスター
    public Dictionary<int, Dictionary<int, Document>> WaveTable = new Dictionary<int, Dictionary<int, Document>>();

    public HelpTableDocument() : base()
    {
    }

    public override void ParseCore(JSONObject json)
    {
        int waveId;
        JSONObject wave;

        for (int i = 0; i < json.Count; i++)
        {
            waveId = int.Parse(json.keys[i].ToString());
            wave = json.list[i];
            var monsters = new Dictionary<int, Document>();
            for (int k = 0; k < wave.Count; k++)
            {
                var monster = new Document();
                monster.Parse(wave.list[k]);
                monster.AddField("ms", int.Parse(wave.keys[k].ToString()));
                monsters.Add(k, monster);
            }
            WaveTable.Add(waveId, monsters);
        }
    }
}
