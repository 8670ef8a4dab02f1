/*
 * Shows a progress bar whose fill and label come from two cached values named by the option
 * document, current over maximum. It redraws when its option loads and again when any cache key
 * listed in option.depends is updated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GaugeParts : PagePartsBase
{
	public UISprite barSprite;
	public UISprite blankSprite;
    public UILabel titleLabel;
    public UILabel valueLabel;

    public override void OnLoadOption()
    {
        UpdateContents();
    }

    public void UpdateContents()
    {
        titleLabel.text = option.s("title");
        var valueDoc = common.cache.Get(option.s("value_data"));
        long currentValue = valueDoc.l(option.s("value_key"));
        var maxValueDoc = common.cache.Get(option.s("max_value_data"));
        long maxValue = maxValueDoc.l(option.s("max_value_key"));
        // Fill ratio: 45 of 100 gives 0.45. Percent mode truncates, so 0.456 shows 45%.
        float gaugeValue = (float)currentValue / (float)maxValue;
        if (option.b("percent"))
        {
            valueLabel.text = ((int)(gaugeValue * 100)).ToString("N0") + "%";
        }
        else
        {
            valueLabel.text = string.Format("{0}/{1}", currentValue, maxValue);
        }
        barSprite.spriteName = option.s("bar_sprite_name");
        barSprite.fillAmount = gaugeValue;
    }

    public override IEnumerator OnRequireDocumentUpdated(string _transactionId, string _key)
    {
        var _depends = option.doc("depends");
        // Redraws once for each matching entry in depends, so a key listed twice redraws twice.
        foreach (var _json in _depends.json.list)
        {
            var _keyName = _json.str;
            if (_keyName == _key)
            {
                UpdateContents();
            }
        }
        yield return true;
    }
}
