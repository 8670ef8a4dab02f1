/// <summary>
/// 行動列挙型
/// </summary>
public enum Act
{
	/// <summary>
	/// 待機
	/// </summary>
	Idle,	
	/// <summary>
	/// 進
	/// </summary>
	Walk,	
	/// <summary>
	/// 戻
	/// </summary>
	Back,	
	/// <summary>
	/// 攻
	/// </summary>
	Attack,	
	/// <summary>
	/// 吹っ飛
	/// </summary>
	Knockback,	
	/// <summary>
	/// 死
	/// </summary>
	Dead,
	/// <summary>
	/// 逃げ
	/// </summary>
	RunAway,
	/// <summary>
	/// 麻痺
	/// </summary>
	Paralysis,
}
