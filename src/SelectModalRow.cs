/*
 * Shows one option of a select modal: it writes the option's title, with its count if present, and
 * may tint the sprite. Clicks are passed back to the owning modal together with this row.
 */
using UnityEngine;

public class SelectModalRow : MonoBehaviour
{
	public Document option;

	public SelectModal modal;

	public void SetOption(Document _option, string _options_format = null)
	{
		option = _option;
		string _title = option.s("title");
		// Count formatting: a count of 0 uses the zero format with the title only; otherwise {0}
		// is the title and {1} the count, using the caller's format if one is given or else the
		// localized one.
		if (option.has("count"))
		{
			if (option.i("count") == 0)
			{
				_title = string.Format(Localization.instance.Get("COMMON_TITLE_AND_COUNT_LABEL_ZERO_FORMAT"), _title);
			}
			else if (_options_format != null && _options_format != string.Empty)
			{
				_title = string.Format(_options_format, _title, option.s("count"));
			}
			else
			{
				_title = string.Format(Localization.instance.Get("COMMON_TITLE_AND_COUNT_LABEL_FORMAT"), _title, option.s("count"));
			}
		}
		transform.Find("Title").GetComponent<UILabel>().text = _title;
		if (_option.has("rgba"))
		{
			Colored(_option.s("rgba"));
		}
	}

	public void Colored(string rgba)
	{
		if (!option.b("ignore_color"))
		{
			// rgba is four comma-separated floats, for example "1,0.5,0,1" for opaque orange;
			// "ignore_color" skips the tint.
			string[] _rgba = rgba.Split(',');
			transform.Find("SortImageSprite").GetComponent<UISlicedSprite>().color = new Color(float.Parse(_rgba[0]), float.Parse(_rgba[1]), float.Parse(_rgba[2]), float.Parse(_rgba[3]));
		}
	}

	public void RowClick()
	{
		modal.RowClick(option, this);
	}
}
