/// <summary>
/// Attack is pinned to zero, so a default AttackType value is Attack.
/// </summary>
public enum AttackType
{
	Attack = 0,		// 攻撃
	Heal,			// 回復
}

public enum CleanCache
{
	False,
	True,
}

/// <summary>
/// Values start at 1, so a zero Hardness matches no member.
/// </summary>
public enum Hardness
{
	/// <summary>
	/// Inserting members shifts every later value, which matters if values are stored as numbers.
	/// </summary>
	Soft = 1,
	Normal,
	Hard,
	SoftL2,
	SoftL3,
	SoftL4,
	SoftL5,
	HardL2,
	HardL3,
	HardL4,
	HardL5,
	/// <summary>
	/// Soft body, in the fallback rate table of WeaponExtension
	/// </summary>
	Slime,
	/// <summary>
	/// Armoured, in the fallback rate table of WeaponExtension
	/// </summary>
	Armor,
}

/// <summary>
/// 武器種別
/// </summary>
public enum Weapon
{
	/// <summary>
	/// 斬撃
	/// </summary>
	Slash = 1	, 
	/// <summary>
	/// 突撃
	/// </summary>
	Rush		,	
	/// <summary>
	/// 打撃
	/// </summary>
	Hit			,	
	/// <summary>
	/// 飛翔
	/// </summary>
	Arrow		,	
	/// <summary>
	/// 魔撃
	/// </summary>
	Magic		,	
	/// <summary>
	/// 銃撃
	/// </summary>
	Gun			,	
	/// <summary>
	/// Heal
	/// </summary>
	Heal		,
	/// <summary>
	/// Physical, a category of the fallback rate table of WeaponExtension
	/// </summary>
	Physical	,
	/// <summary>
	/// Attribute
	/// </summary>
	Attribute	,
	/// <summary>
	/// Purge
	/// </summary>
	Purge		,
	/// <summary>
	/// Crawl
	/// </summary>
	Crawl		,
	/// <summary>
	/// Pierce
	/// </summary>
	Pierce		,
	/// <summary>
	/// No weapon: a document without weapon_id reads as None.
	/// </summary>
	None = 0	,
}

/// <summary>
/// 属性
/// </summary>
public enum Attr
{
	/// <summary>
	/// 火属性
	/// </summary>
	Fire = 1,	
	/// <summary>
	/// 水属性
	/// </summary>
	Water,	
	/// <summary>
	/// 風属性
	/// </summary>
	Wind,	
	/// <summary>
	/// 光属性
	/// </summary>
	Light,	
	/// <summary>
	/// 闇属性
	/// </summary>
	Dark,
	/// <summary>
	/// No attribute: a document without attr_id reads as None, which has no attribute rates (rate 1).
	/// </summary>
	None = 0,
}
