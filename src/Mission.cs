/*
 * Fills the mission screen from the cached "missions" summary document and opens a detail page for
 * a chosen category. On show, each key of the summary hash is mapped to a category, and that
 * category's enum value indexes both clearedMissionGOs and summaryLabels, so both lists must
 * follow the enum order. Each Open method pushes a MissionItems page carrying its own sub-data
 * key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Mission : PageBase {
    private enum MissionCategory {
        Quest,
        Guild,
        ScoutMedal,
        Unit,
        SkillSeed,
        Operation
    }
    public List<GameObject> clearedMissionGOs;
    public List<UILabel> summaryLabels;

    public override IEnumerator OnShow() {
      DisplayMissionSummary();
      yield break;
    }

    private void DisplayMissionSummary() {
      var summaryHash = common.cache.Get("missions").doc("summary").docHash();

      foreach (var kvp in summaryHash) {
        // Example: key "guild" maps to Guild (value 1), so clearedMissionGOs[1] and
        // summaryLabels[1] are updated; an unrecognised key maps to -1 and is skipped by the next
        // check.
        var category = kvp.Key switch {
          "quest" => MissionCategory.Quest,
          "guild" => MissionCategory.Guild,
          "scount_medal" => MissionCategory.ScoutMedal,
          "unit" => MissionCategory.Unit,
          "skill_seed" => MissionCategory.SkillSeed,
          "operation" => MissionCategory.Operation,
          _ => (MissionCategory)(-1),
        };
        if ((int)category < 0) continue;

        var doc = new Document(kvp.Value);

        var clearedMissionGO = clearedMissionGOs[(int)category];
        // The cleared badge shows only for a positive count, and its text is the same field read
        // as a string.
        if (doc.i("cleared_count") > 0) {
          clearedMissionGO.SetActive(true);
          clearedMissionGO.GetComponentInChildren<UILabel>().text = doc.s("cleared_count");
        } else {
          clearedMissionGO.SetActive(false);
        }

        var summaryLabel = summaryLabels[(int)category];
        summaryLabel.text = doc.s("summary_label");
      }
    }

    public void OpenQuest() {
      OpenDetailPage("quest_sub_data_key");
    }

    public void OpenGuild() {
      OpenDetailPage("guild_sub_data_key");
    }

    public void OpenScountMedal() {
      OpenDetailPage("scount_medal_sub_data_key");
    }

    public void OpenUnit() {
      OpenDetailPage("unit_sub_data_key");
    }

    public void OpenSkillSeed() {
      OpenDetailPage("skill_seed_sub_data_key");
    }

    public void OpenOperation() {
      OpenDetailPage("operation_sub_data_key");
    }

    private void OpenDetailPage(string _subDataKey) {
      // In PageBase a method value of Stack becomes methodMessage, which makes
      // ShouldShowHeaderBackButton return true on the detail page.
      var nextPageMessage = new PageMessage($"name=MissionItems&subDataKey={_subDataKey}&method=Stack");
      SingletonAppMonoBehaviour<Common>.instance.ShowPage(nextPageMessage, null);
    }
}
