/*
 * Fills a modal table with a quest's restrictions: one summary row and one row per wave. SetLabels
 * sets the name and wave count, builds row 0 from the whole-quest GetDetails and one row per
 * wave_conf key from the per-wave GetDetails. Each GetDetails returns three strings: names, a
 * colon column and values, one line per present setting, so the same line number lines up across
 * the three labels. The summary collapses each setting's distinct values across waves into a
 * min〜max range, while a wave row shows that wave's own values. SetLabels fills the table only
 * once per instance.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class QuestLimitDetailModal : MonoBehaviour
{
	public UITable table;
	public GameObject listRowPrefab;

	public UILabel nameLabel;
	public UILabel waveLabel;

	Document document;

	/// <summary>
	/// Makes SetLabels a one-time call; later calls, even with another quest, keep the first rows.
	/// </summary>
	bool isSet = false;
	public void SetLabels(Document _document)
	{
		if(isSet)
		{
			return;
		}
		document = _document;

		nameLabel.text = document.s("name", string.Empty);
		waveLabel.text = "WAVE " + document.i("wave_count", 0);
		CreateRow(0, Localization.instance.Get("QUEST_SELECT_OUTLINE"), this.GetDetails());

		// Read before the has check, but only iterated when "wave_conf" exists.
		Dictionary<string, Document> wave_conf_hash = document.docHash("wave_conf");
		if(document.has("wave_conf"))
		{
			foreach(KeyValuePair<string, Document> pair in wave_conf_hash)
			{
				// Wave keys must be integer strings or int.Parse throws; the number becomes the
				// row index and the title, e.g. key "2" gives row "002".
				int num = int.Parse(pair.Key);
				CreateRow(num, string.Format(Localization.instance.Get("QUEST_SELECT_WAVE_NUM"), num), GetDetails(num));
			}
		}

		table.repositionNow = true;
		isSet = true;
	}

	/**
	 * クエスト情報の文字列を返す
	 */
	List<string> GetDetails()
	{
		// Summary for the document stored by SetLabels.
		return GetDetails(document);
	}

	public static List<string> GetDetails(Document _document)
	{
		string left = string.Empty;
		string center = string.Empty;
		string right = string.Empty;

		// Both the starting-power line and the continuable line at the end appear only when
		// "initial_power" exists.
		if(_document.has("initial_power"))
		{
			left += Localization.instance.Get ("QUEST_SELECT_START_SP") + "\n";
			center += "：\n";
			right += _document.i("initial_power", 0).ToString("N0") + "\n";
		}

		if(_document.has("wave_conf"))
		{
			Dictionary<string, Document> wave_conf_hash = _document.docHash("wave_conf");

			// wave_confから各項目の値集合を作る
			Dictionary<string, List<double>> itemDataValues = new Dictionary<string, List<double>>();
			// Values are gathered per setting across all waves and de-duplicated, e.g.
			// unit_speed_rate 1.0, 1.5, 1.0 keeps {1.0, 1.5} and shows "1.0〜1.5".
			foreach(Document oneWaveDoc in wave_conf_hash.Values)
			{
				// 一波中のパラメータをリストに蓄積する（重複はなくす）
				foreach(KeyValuePair<string, string> pair in oneWaveDoc.docHash())
				{
					// Every field of each wave is parsed as a number, including fields not shown
					// below such as time_limit, so a non-numeric value throws.
					if ( ! itemDataValues.ContainsKey(pair.Key) )
					{
						itemDataValues.Add (pair.Key, new List<double>());
					}
					itemDataValues[pair.Key].Add (double.Parse (pair.Value));
						itemDataValues[pair.Key] = itemDataValues[pair.Key].Distinct().ToList();
				}
			}

			// 各項目の表示用文字列を準備
			if ( itemDataValues.ContainsKey ( "unit_speed_rate" ) ) // 味方移動速度
			{
				left += Localization.instance.Get ("QUEST_SELECT_UNIT_SPEED") + "\n";
				center += "：\n";
				List<double> values = itemDataValues["unit_speed_rate"];
				if(values.Count > 1)
				{
					// 複数パターンの場合
					right += values.Min().ToString("N1") + "〜" + values.Max().ToString("N1") + "\n";
				}
				else
				{
					// 単一の場合
					right += values[0].ToString("N1") + "\n";
				}
			}
			if ( itemDataValues.ContainsKey ( "monster_speed_rate" ) ) // 敵移動速度
			{
				left += Localization.instance.Get ("QUEST_SELECT_MONSTER_SPEED") + "\n";
				center += "：\n";
				List<double> values = itemDataValues["monster_speed_rate"];
				if (values.Count > 1)
				{
					// 複数パターンの場合
					right += values.Min().ToString("N1") + "〜" + values.Max().ToString("N1") + "\n";
				}
				else
				{
					// 単一の場合
					right += values[0].ToString("N1") + "\n";
				}
			}
			if ( itemDataValues.ContainsKey ( "dot_damage" ) ) // ダメージ床ダメージ値
			{
				left += Localization.instance.Get ("QUEST_SELECT_DOT_DAMAGE") + "\n";
				center += "：\n";
				List<double> values = itemDataValues["dot_damage"];
				if (values.Count > 1)
				{
					// 複数パターンの場合
					right += ((int)values.Min()).ToString("N0") + "〜" + ((int)values.Max()).ToString("N0") + "\n";
				}
				else
				{
					// 単一の場合
					right += ((int)values[0]).ToString("N0") + "\n";
				}
			}
			if ( itemDataValues.ContainsKey ( "dot_interval_sec" ) ) // ダメージ床判定時間
			{
				left += Localization.instance.Get ("QUEST_SELECT_DOT_DAMAGE_INTERVAL") + "\n";
				center += "：\n";
				List<double> values = itemDataValues["dot_interval_sec"];
				if (values.Count > 1)
				{
					// 複数パターンの場合
					right += string.Format(Localization.instance.Get ("QUEST_SELECT_DOT_DAMAGE_INTERVAL_SEC"), (int)values.Min()) + "〜" + string.Format(Localization.instance.Get ("QUEST_SELECT_DOT_DAMAGE_INTERVAL_SEC"), (int)values.Max()) + "\n";
				}
				else
				{
					// 単一の場合
					right += string.Format(Localization.instance.Get ("QUEST_SELECT_DOT_DAMAGE_INTERVAL_SEC"), (int)values[0]) + "\n";
				}
			}
		}

		if(_document.has("initial_power"))
		{
			left += Localization.instance.Get ("QUEST_SELECT_CONTINUABLE") + "\n";
			center += "：\n";
			// "continuable" defaults to true, which shows the with-limit text.
			right += (_document.b("continuable", true) == false) ? Localization.instance.Get ("QUEST_SELECT_WITHOUT_LIMIT") + "\n" : Localization.instance.Get ("QUEST_SELECT_WITH_LIMIT");
		}

		// Strips the trailing line breaks so no label ends with an empty line.
		left = left.TrimEnd("\r\n".ToCharArray());
		center = center.TrimEnd("\r\n".ToCharArray());
		right = right.TrimEnd("\r\n".ToCharArray());

		// 制限が無い場合
		if(string.IsNullOrEmpty(left))
		{
			// When no setting is present the name column shows this text and the other two columns
			// stay empty.
			left = "なし";
		}

		List<string> array = new List<string>();
		array.Add(left);
		array.Add(center);
		array.Add(right);

		return array;
	}

	/**
	 * 指定された波数の情報の文字列を返す
	 */
	List<string> GetDetails(int _waveNum)
	{
		return GetDetails(document, _waveNum);
	}

	public static List<string> GetDetails(Document _document, int _waveNum)
	{
		string left = string.Empty;
		string center = string.Empty;
		string right = string.Empty;
		if(_document.has("wave_conf"))
		{
			Dictionary<string, Document> wave_conf_hash = _document.docHash("wave_conf");
			// Throws KeyNotFoundException if the wave key is absent; SetLabels only passes keys it
			// read from the same hash.
			Document one = wave_conf_hash[_waveNum.ToString()];

			if(one.has("time_limit"))
			{
				left += Localization.instance.Get ("QUEST_SELECT_TIME_LIMIT") + "\n";
				center += "：\n";
				// time_limit is in seconds, shown as minutes and two-digit seconds: 125 gives min
				// 2 and num 5, i.e. "2:05".
				int num = one.i("time_limit", 0);
				int min = num / 60;
				num -= min * 60;
				right += min + ":" + num.ToString("00") + "\n";
			}
			if(one.has("unit_speed_rate"))
			{
				left += Localization.instance.Get ("QUEST_SELECT_UNIT_SPEED") + "\n";
				center += "：\n";
				// Unlike the summary, per-wave speed rates get an "x" prefix, e.g. 1.5 shows
				// "x1.5".
				right += "x" + one.f("unit_speed_rate", 0).ToString("N1") + "\n";
			}
			if(one.has("monster_speed_rate"))
			{
				left += Localization.instance.Get ("QUEST_SELECT_MONSTER_SPEED") + "\n";
				center += "：\n";
				right += "x" + one.f("monster_speed_rate", 0).ToString("N1") + "\n";
			}
			if(one.has("dot_damage"))
			{
				left += Localization.instance.Get ("QUEST_SELECT_DOT_DAMAGE") + "\n";
				center += "：\n";
				right += one.i("dot_damage", 0).ToString("N0") + "\n";
			}
			if(one.has("dot_interval_sec"))
			{
				left += Localization.instance.Get ("QUEST_SELECT_DOT_DAMAGE_INTERVAL") + "\n";
				center += "：\n";
				right += string.Format(Localization.instance.Get ("QUEST_SELECT_DOT_DAMAGE_INTERVAL_SEC"), one.i("dot_interval_sec", 0)) + "\n";
			}
		}

		left = left.TrimEnd("\r\n".ToCharArray());
		center = center.TrimEnd("\r\n".ToCharArray());
		right = right.TrimEnd("\r\n".ToCharArray());

		// 制限が無い場合
		if(string.IsNullOrEmpty(left))
		{
			left = "なし";
		}

		List<string> array = new List<string>();
		array.Add(left);
		array.Add(center);
		array.Add(right);

		return array;
	}

	/// <summary>
	/// _details needs at least three entries, and the prefab must have Title/Label, LeftLabel,
	/// CenterLabel and RightLabel children, or Find returns null.
	/// </summary>
	void CreateRow(int _index, string _title, List<string> _details)
	{
		GameObject go = Common.instance.InstantiateByRatio(listRowPrefab);

		go.transform.parent = table.transform;
		// Sets z to -1 relative to the table.
		go.transform.localPosition = Vector3.zero + new Vector3(0, 0, -1);
		go.transform.localScale = Vector3.one;

		go.name = _index.ToString("000");

		UILabel label;
		label = go.transform.Find ("Title/Label").GetComponent<UILabel> ();
		label.text = _title;

		label = go.transform.Find ("LeftLabel").GetComponent<UILabel> ();
		label.text = _details[0];
		label = go.transform.Find ("CenterLabel").GetComponent<UILabel> ();
		label.text = _details[1];
		label = go.transform.Find ("RightLabel").GetComponent<UILabel> ();
		label.text = _details[2];

		go.SetActive(true);
	}
}
