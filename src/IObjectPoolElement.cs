using UnityEngine;

/// <summary>
/// Pooled objects report reuse and in-use state separately; the pool decides from both.
/// </summary>
public interface IObjectPoolElement
{	
	// 再利用可能
	bool IsReUsable();	
	// 使用中
	bool IsUsing();	
	// プール要素の取得
	GameObject GetPoolElement();	
}
