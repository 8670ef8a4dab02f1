/*
 * Sorts a list's rows by an option chosen in a select modal and lays them out in a line of cells.
 * The chosen option's index is saved per page type in PlayerPrefs, so it persists across sessions.
 * Each option names a key and an order, and "base_sort" entries break ties. A final tie-break on
 * the row object's name keeps the earlier order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SortButtonListComponent : ListComponentBase {
	public Document selectModalOption;
	public Document validOption;
	public UILabel buttonLabel;

	public void ButtonClick() {
		this.list.common.selectModal.Show(null);
	}
		
	public override void OnPrepareReshow() {
		this.SetSelectModalOption();
	}

	public override void OnLoadOption() {
		this.selectModalOption = this.option.doc("SelectModal");

		this.SetSelectModalOption();
	}

	/// <summary>
	/// The key is "sort_index_&lt;page type&gt;". A stored index past the end is clamped to the
	/// last option and saved; example: 4 options and a stored 6 give 3. Without a stored value,
	/// "default_index", or 0, is saved. Selecting an option stores that option's own "index" field,
	/// then re-sorts with a fade.
	/// </summary>
	private void SetSelectModalOption() {
		string playerKey = string.Format("sort_index_{0}", this.list.page.type);
		int index = this.selectModalOption.i("default_index", 0);
		if (PlayerPrefs.HasKey(playerKey)) {
			index = PlayerPrefs.GetInt(playerKey);
			if (this.selectModalOption.docs("options").Count <= index) {
				index = this.selectModalOption.docs("options").Count - 1;
				PlayerPrefs.SetInt(playerKey, index);
				PlayerPrefs.Save();
			}
		} else {
			PlayerPrefs.SetInt(playerKey, index);
			PlayerPrefs.Save();
		}

		this.validOption = this.selectModalOption.docs("options")[index];
		this.buttonLabel.text = this.validOption.s("title");
		this.list.common.selectModal.Init(this.selectModalOption, delegate(Document _doc) {
			this.validOption = _doc;
			PlayerPrefs.SetInt(playerKey, this.validOption.i("index"));
			this.buttonLabel.text = this.validOption.s("title");
			this.SortList("fade");
			this.list.common.selectModal.Hide();
		});
	}

	public override void AfterLoadListRows() {
		this.SortList();
	}

	private void SortList(string _animationName = null) {
		string _sortKey = this.validOption.s("key");
		string _order = this.validOption.s("order");
		List<Document> _baseSortDocs = new List<Document>();
		if (this.selectModalOption.has("base_sort")) {
			_baseSortDocs = this.selectModalOption.docs("base_sort");
		}

		// Rows marked `alwaysFirst` come before all others and tie among themselves. Other rows
		// compare by the chosen key, then by each "base_sort" entry in turn. Last, they compare by
		// their names parsed as integers, so every row name must be numeric.
		this.list.rows.Sort(delegate(ListRowBase _row1, ListRowBase _row2) {
			if (_row1.alwaysFirst && !_row2.alwaysFirst) {
				return -1;
			}	
			if (!_row1.alwaysFirst && _row2.alwaysFirst) {
				return 1;
			}	
			if (_row1.alwaysFirst && _row2.alwaysFirst) {
				return 0;
			}	

			int result;
			result = this.SortBy(_sortKey, _order, _row1.document, _row2.document);
			if (result != 0) {
				return result;
			}

			foreach (Document doc in _baseSortDocs) {
				result = this.SortBy(doc.s("key"), doc.s("order"), _row1.document, _row2.document);
				if (result != 0) {
					return result;
				}	
			}

			return int.Parse(_row1.gameObject.name) - int.Parse(_row2.gameObject.name);
		}); 

		Vector3 pos;
		int i = 0;
		float cellW = this.list.option.f("cell_width");
		float cellH = -1 * this.list.option.f("cell_height");
		// Rows are placed at i × cell width and −i × cell height. Only the default case renames
		// rows to four-digit positions such as "0003", which feeds the name tie-break. The "fade"
		// case activates only the first 10 rows and fades them in over 0.38 s.
		switch (_animationName) {
		case "slide" :
			foreach (ListRowBase row in this.list.rows) {
				pos = new Vector3(i * cellW, i * cellH, 0);
				TweenPosition.Begin(row.gameObject, 0.5f, pos);
				i++;
			}
			break;

		case "fade" :
			float interval = 0.38f / 1;
			foreach (ListRowBase row in this.list.rows) {
				row.transform.localPosition = new Vector3(i * cellW, i * cellH, 0);
				row.panel.alpha = 0;
				row.gameObject.SetActive(i < 10);
				TweenAlpha.Begin(row.gameObject, interval, 1);
				i++;
			}
			break;

		default :
			foreach (ListRowBase row in this.list.rows) {
				row.transform.localPosition = new Vector3(i * cellW, i * cellH, 0);
				row.gameObject.name = string.Format("{0:D4}", i++);
			}
			break;
		}
	}

	/// <summary>
	/// "asc" and "desc" compare the values as floats. The string orders use Japanese culture with
	/// kana type ignored, so hiragana and katakana sort alike. "true" puts true values first and
	/// "false" puts them last. Equal values or an unknown order return 0, which passes the decision
	/// to the next key.
	/// </summary>
	private int SortBy(string _sortKey, string _order, Document _doc1, Document _doc2) {
		float f1;
		float f2;
		string s1;
		string s2;
		bool b1;
		bool b2;
		switch (_order) {
		case "asc" :
			f1 = _doc1.f(_sortKey);
			f2 = _doc2.f(_sortKey);
			if (f1 < f2) {
				return -1;
			} else if (f1 > f2) {
				return 1;
			}
			break;

		case "desc" :
			f1 = _doc1.f(_sortKey);
			f2 = _doc2.f(_sortKey);
			if (f1 < f2) {
				return 1;
			} else if (f1 > f2) {
				return -1;
			}
			break;

		case "string_asc" :
			s1 = _doc1.s(_sortKey);
			s2 = _doc2.s(_sortKey);
			return string.Compare(s1, s2, new System.Globalization.CultureInfo("ja-JP"), System.Globalization.CompareOptions.IgnoreKanaType);

		case "string_desc" :
			s1 = _doc1.s(_sortKey);
			s2 = _doc2.s(_sortKey);
			return string.Compare(s1, s2, new System.Globalization.CultureInfo("ja-JP"), System.Globalization.CompareOptions.IgnoreKanaType) * -1;

		case "true" :
			b1 = _doc1.b(_sortKey);
			b2 = _doc2.b(_sortKey);
			if (b1 && !b2) {
				return -1;
			} else if (!b1 && b2) {
				return 1;
			}
			break;

		case "false" :
			b1 = _doc1.b(_sortKey);
			b2 = _doc2.b(_sortKey);
			if (!b1 && b2) {
				return -1;
			} else if (b1 && !b2) {
				return 1;
			}
			break;
		}
		return 0;
	}
}
