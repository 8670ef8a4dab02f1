/*
 * List parts whose no-record parts are always shown, since the override returns true.
 */
using UnityEngine;

public class UserSkillsWithUnitListParts : ListParts {
	
	/// <summary>
	/// リストにレコードが無い場合のパーツを表示するかどうかの処理です
	/// </summary>
	/// <returns>常に<c>true</c></returns>
	protected override bool ShowNoRecordLabelGo(){
		return true;
	}
}
