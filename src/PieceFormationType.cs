using System;

/// <summary>
/// Random is zero, so an unset formation type reads as Random.
/// </summary>
public enum PieceFormationType
{
	Random = 0,										// ランダム
	Sequential,										// 順番
	Hp,												// HP
	Time,											// 時間制限
	KnockBack,										// 吹き飛ばし
}
