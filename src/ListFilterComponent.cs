/*
 * Drops list rows whose value under the option's key is above a border value read from a cached
 * document. The option gives the row key, border.data as the cache name and border.key as the
 * field holding the border. Filtering is done on the result of Clone, which is returned.
 */
using System.Collections.Generic;

public class ListFilterComponent : ListComponentBase
{
	public override Document BeforeLoadListRows (Document _listDocument)
	{
		Document _border = this.option.doc("border");
		return BeforeLoadListRows (_listDocument, this.option.s("key"), _border.s("data"), _border.s("key"));
	}

	public static Document BeforeLoadListRows (Document _listDocument, string _key, string _borderData, string _borderKey)
	{
		Document _listDocumentClone = _listDocument.Clone();
		Document _borderDocument =  SingletonAppMonoBehaviour<Common>.instance.cache.Get(_borderData);
		int _borderValue = _borderDocument.i(_borderKey);

		// A document with no docList is returned without filtering.
		if (_listDocumentClone.docList != null) {
			// Walks backwards so each removal does not shift entries still to be visited.
			for (int i = _listDocumentClone.docList.Count - 1; i >= 0; i--) {
				Document _document = _listDocumentClone.docList[i];

				// Rows above the border are removed: with a border of 30, a row value of 31 goes
				// and 30 stays.
				if (_borderValue < _document.i(_key)) {
					_listDocumentClone.docList.Remove(_document);
				}
			}
		}
		return _listDocumentClone;
	}
}
