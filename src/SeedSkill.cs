/*
 * Turns a seed skill type plus its numeric strength into localized display text. A static table,
 * filled once when the class is first used, gives each type its name. Four builders each switch on
 * the type, pick a localization template and fill it. Description, ShortDescription and
 * AnimationMessage show the raw value either as a percentage or as a whole number, depending on
 * the type. OnlyDescription shows no number at all. Two flags read from a constants cache on every
 * call choose between alternate templates for HEAL and PARALYSIS. Apart from that cache and the
 * read-only name table, the methods share no state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static-only helper: nothing here keeps per-instance data, and every method is static and returns
/// a new string without changing any field.
/// </summary>
public class SeedSkill
{
	/// <summary>
	/// Members take implicit positional values: NONE is 0, FIRE_SOUL is 1, and so on up to
	/// EXTEND_TIME at 51, with WAIT_FOR_UPDATE pinned to 99. Inserting or reordering a member
	/// before EXTEND_TIME renumbers every member after it, so new members belong just after
	/// EXTEND_TIME, where the next one gets 52. A member added after WAIT_FOR_UPDATE would get 100.
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// Being value 0, NONE is also default(Type), so an unset field of this type reads as NONE.
		/// Every text method here returns an empty string for it.
		/// </summary>
		NONE,
		FIRE_SOUL,	//火の英霊(攻撃タイプ加算)
		WATER_SOUL,	//水の英霊(攻撃タイプ加算)
		WIND_SOUL,	//風の英霊(攻撃タイプ加算)
		LIGHT_SOUL,	//光の英霊(攻撃タイプ加算)
		DARK_SOUL,	//闇の英霊(攻撃タイプ加算)
		HEAL,		//ポーション(被ダメージを回復)
		TERROR,		//恐怖のオーラ(被ダメージを上昇)
		PARALYSIS,	//麻痺のオーラ(ハンターの行動停止)
		SP_DROP_BONUS,	//ボーナスオーラ(確定スピリット数を増加)
		GUTS_UP,	//勇気の指輪
		FIRE_BREAK,	//火の指輪(火に強い)
		WATER_BREAK,	//水の指輪(水に強い)
		WIND_BREAK,	//風の指輪(風に強い)
		LIGHT_BREAK,//光の指輪(光に強い)
		DARK_BREAK,	//闇の指輪(闇に強い)
		FIRE_FEEBLE,//焔のオーブ(火に弱い)
		WATER_FEEBLE,//波濤のオーブ(水に弱い)
		WIND_FEEBLE,	//疾風のオーブ(風に弱い)
		LIGHT_FEEBLE,//光輝のオーブ(光に弱い)
		DARK_FEEBLE,	//暗黒のオーブ(闇に弱い)
		SLASH_SOUL,	//剣の英霊(物理通常攻撃加算)
		STAB_SOUL,	//槍の英霊(物理通常攻撃加算)
		STRIKE_SOUL,//ハンマーの英霊(物理通常攻撃加算)
		/// <summary>
		/// The ten two-element souls cover each unordered pair of the five elements exactly once,
		/// in the order fire, water, wind, light, dark. Each earlier element is paired with every
		/// later one, giving 4+3+2+1 = 10 members.
		/// </summary>
		FIRE_WATER_SOUL,
		FIRE_WIND_SOUL,
		FIRE_LIGHT_SOUL,
		FIRE_DARK_SOUL,
		WATER_WIND_SOUL,
		WATER_LIGHT_SOUL,
		WATER_DARK_SOUL,
		WIND_LIGHT_SOUL,
		WIND_DARK_SOUL,
		LIGHT_DARK_SOUL,//属性ボーナス・攻撃関連
		/// <summary>
		/// The combined BREAK members use the same ten pairings in the same order as the combined
		/// SOUL members above. A member at the same offset in either block names the same element
		/// pair.
		/// </summary>
		FIRE_WATER_BREAK,
		FIRE_WIND_BREAK,
		FIRE_LIGHT_BREAK,
		FIRE_DARK_BREAK,
		WATER_WIND_BREAK,
		WATER_LIGHT_BREAK,
		WATER_DARK_BREAK,
		WIND_LIGHT_BREAK,
		WIND_DARK_BREAK,
		LIGHT_DARK_BREAK,	//属性ボーナス・防御関連
		/// <summary>
		/// One member per single element, in the same fire, water, wind, light, dark order as the
		/// single-element SOUL, BREAK and FEEBLE blocks.
		/// </summary>
		FIRE_ICREASE,
		WATER_ICREASE,
		WIND_ICREASE,
		LIGHT_ICREASE,
		DARK_ICREASE,		//属性ボーナス・スキル発動確率増加
		COUNTRY_SOUL,	//国家の英霊(攻撃タイプ加算)
		PARALYSIS_2,//麻痺のアクセサリ(ハンター単体の行動遅延)
		EXTEND_TIME, //時間が伸びる指輪(残り時間増加)
		/// <summary>
		/// Explicit 99 keeps this marker far from the positional block, so it does not shift when
		/// members are appended after EXTEND_TIME.
		/// </summary>
		WAIT_FOR_UPDATE = 99, //アクセサリー更新待ち
	};

	/// <summary>
	/// Name lookup table, built by a static field initializer, so each Localization.instance.Get
	/// call here runs once, when the class is first initialized, and the returned strings are kept
	/// for the life of the process. A collection initializer calls Add for every entry, so listing
	/// the same key twice throws while the type initializes, and every later use of the class then
	/// fails. Entry order does not matter for lookup, which is why WAIT_FOR_UPDATE can sit
	/// mid-list. Each enum member currently has an entry. NONE maps to a literal empty string
	/// rather than a localized one.
	/// </summary>
	private static Dictionary<Type, string> seedSkillNameMap = new Dictionary<Type, string>()
	{
		{ Type.NONE,				""},
		{ Type.FIRE_SOUL,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_SOUL") },
		{ Type.WATER_SOUL,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WATER_SOUL") },
		{ Type.WIND_SOUL,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WIND_SOUL") },
		{ Type.LIGHT_SOUL,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_LIGHT_SOUL") },
		{ Type.DARK_SOUL,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_DARK_SOUL") },
		{ Type.HEAL,				Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_HEAL") },
		{ Type.TERROR,				Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_TERROR") },
		{ Type.PARALYSIS,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_ARALYSIS") },
		{ Type.SP_DROP_BONUS,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_SP_DROP_BONUS") },
		{ Type.GUTS_UP,				Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_GUTS_UP") },
		{ Type.FIRE_BREAK,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_BREAK") },
		{ Type.WATER_BREAK,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WATER_BREAK") },
		{ Type.WIND_BREAK,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WIND_BREAK") },
		{ Type.LIGHT_BREAK,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_LIGHT_BREAK") },
		{ Type.DARK_BREAK,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_DARK_BREAK") },
		{ Type.FIRE_FEEBLE,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_FEEBLE") },
		{ Type.WATER_FEEBLE,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WATER_FEEBLE") },
		{ Type.WIND_FEEBLE,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WIND_FEEBLE") },
		{ Type.LIGHT_FEEBLE,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_LIGHT_FEEBLE") },
		{ Type.DARK_FEEBLE,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_DARK_FEEBLE") },
		{ Type.SLASH_SOUL,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_SLASH_SOUL") },
		{ Type.STAB_SOUL,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_STAB_SOUL") },
		{ Type.STRIKE_SOUL,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_STRIKE_SOUL") },
		{ Type.FIRE_WATER_SOUL,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_WATER_SOUL") },
		{ Type.FIRE_WIND_SOUL,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_WIND_SOUL") },
		{ Type.FIRE_LIGHT_SOUL,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_LIGHT_SOUL") },
		{ Type.FIRE_DARK_SOUL,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_DARK_SOUL") },
		{ Type.WATER_WIND_SOUL,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WATER_WIND_SOUL") },
		{ Type.WATER_LIGHT_SOUL,	Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WATER_LIGHT_SOUL") },
		{ Type.WATER_DARK_SOUL,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WATER_DARK_SOUL") },
		{ Type.WIND_LIGHT_SOUL,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WIND_LIGHT_SOUL") },
		{ Type.WIND_DARK_SOUL,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WIND_DARK_SOUL") },
		{ Type.LIGHT_DARK_SOUL,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_LIGHT_DARK_SOUL") },
		{ Type.FIRE_WATER_BREAK,	Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_WATER_BREAK") },
		{ Type.FIRE_WIND_BREAK,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_WIND_BREAK") },
		{ Type.FIRE_LIGHT_BREAK,	Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_LIGHT_BREAK") },
		{ Type.FIRE_DARK_BREAK,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_DARK_BREAK") },
		{ Type.WATER_WIND_BREAK,	Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WATER_WIND_BREAK") },
		{ Type.WATER_LIGHT_BREAK,	Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WATER_LIGHT_BREAK") },
		{ Type.WATER_DARK_BREAK,	Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WATER_DARK_BREAK") },
		{ Type.WIND_LIGHT_BREAK,	Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WIND_LIGHT_BREAK") },
		{ Type.WIND_DARK_BREAK,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WIND_DARK_BREAK") },
		{ Type.LIGHT_DARK_BREAK,	Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_LIGHT_DARK_BREAK") },
		{ Type.WAIT_FOR_UPDATE,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WAIT_FOR_UPDATE") },
		{ Type.FIRE_ICREASE,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_FIRE_ICREASE") },
		{ Type.WATER_ICREASE,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WATER_ICREASE") },
		{ Type.WIND_ICREASE,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_WIND_ICREASE") },
		{ Type.LIGHT_ICREASE,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_LIGHT_ICREASE") },
		{ Type.DARK_ICREASE,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_DARK_ICREASE") },
		{ Type.COUNTRY_SOUL,		Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_COUNTRY_SOUL") },
		{ Type.PARALYSIS_2,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_PARALYSIS_2") },
		{ Type.EXTEND_TIME,			Localization.instance.Get("C_SEEDSKILL_CONST_SKILL_NAME_EXTEND_TIME") },
	};

	/// <summary>
	/// Returns the cached localized name for a type, or an empty string for any value with no table
	/// entry. A number cast to Type that is not a declared member, such as (Type)60, falls to the
	/// empty-string branch instead of throwing.
	/// </summary>
	public static string Name(Type _type)
	{
		// The guard is what keeps the indexer below from throwing KeyNotFoundException for values
		// that are missing from the table.
		if (!seedSkillNameMap.ContainsKey(_type))
		{
			return string.Empty;
		}

		// Safe to index here because the guard above has confirmed the key exists; the result is
		// whatever string was stored at initialization.
		return seedSkillNameMap[_type];
	}

	/// <summary>
	/// Builds the full sentence for a type, passing the skill name as {0} and a formatted value as
	/// {1}. Both formatted forms of _value are computed up front, and each case picks one.
	/// Percent-style types get value, which treats _value as a fraction. Count-style types get
	/// value3, the rounded raw number. _value2 is only read by the HEAL template used when
	/// seed_skill_heal_v2 is on. Unknown types, NONE and any type without a case return an empty
	/// string.
	/// </summary>
	public static string Description(Type _type, float _value, float _value2 = 0.0f)
	{
		// Scales the fraction to a percentage. For example, 0.125f becomes 12.5.
		float work = (_value * 100);
		// N1 keeps exactly one decimal and adds group separators from the current culture. So 12.5
		// prints as "12.5", 5 prints as "5.0", and 1234.5 prints as "1,234.5" under an en-US
		// culture. Another culture can change both separators.
		string value = work.ToString("N1");
		// Same percentage formatting applied to the secondary value. With the default 0.0f it
		// prints "0.0", which only shows up if the HEAL v2 template is chosen.
		string value2 = (_value2 * 100).ToString("N1");
		// N0 rounds the unscaled value to a whole number with culture group separators. For
		// example, 3.2f gives "3" and 1500f gives "1,500". For a fraction such as 0.125f it gives
		// "0", which is why percent-style types must keep using value rather than this.
		string value3 = _value.ToString("N0");
		// Computed once before the switch so every formatted case can pass the same name as
		// argument {0}.
		string typeName = Name(_type);
		string description = string.Empty;

		// Each case only chooses a template key and its arguments. string.Format throws
		// FormatException if a template refers to an index beyond the arguments passed, so these
		// templates may use {0} and {1} only. The HEAL v2 template may also use {2}. Extra
		// arguments that a template ignores are harmless.
		switch (_type)
		{
			// The five single-element souls, and every other type below that receives value, show
			// a one-decimal percentage. For example, 0.15f shows as "15.0".
			case Type.FIRE_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_SOUL"), typeName, value);
				break;
			case Type.WATER_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WATER_SOUL"), typeName, value);
				break;
			case Type.WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WIND_SOUL"), typeName, value);
				break;
			case Type.LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_LIGHT_SOUL"), typeName, value);
				break;
			case Type.DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_DARK_SOUL"), typeName, value);
				break;
			// HEAL shows whole numbers from value3. Whether it also shows a percentage depends on
			// the flag checked next.
			case Type.HEAL:
				_value = _value / 10 * 10;
				// The flag is read from the constants cache on every call, not cached here. A
				// change to it in that cache affects the next description built, with no restart
				// of this class.
				if (Common.instance.cache.consts.b("seed_skill_heal_v2"))
				{
					// Argument order is name, then the percentage from _value2, then the rounded
					// _value. For example, _value 120f and _value2 0.3f give "120" for {2} and
					// "30.0" for {1}.
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_HEAL_V2"), typeName, value2, value3);
				}
				else
				{
					// Without the flag the secondary value is not passed at all, so only the
					// rounded primary amount can appear.
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_HEAL"), typeName, value3);
				}
				break;
			case Type.TERROR:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_TERROR"), typeName, value);
				break;
			// PARALYSIS uses value3 under both flag settings; the flag only changes which template
			// wraps that number.
			case Type.PARALYSIS:
				// Separate flag from the HEAL one, also read on every call, so the two types can
				// switch templates independently.
				if (Common.instance.cache.consts.b("paralysis_v2"))
				{
					// Whole-number form: 2.6f would appear as "3".
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_ARALYSIS_V2"), typeName, value3);
				}
				else
				{
					// Same arguments as the v2 branch, so the two templates must agree on using
					// {0} for the name and {1} for the count.
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_ARALYSIS"), typeName, value3);
				}
				break;
			// Shown as a percentage, so the caller must pass a fraction. 0.2f appears as "20.0".
			case Type.SP_DROP_BONUS:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_SP_DROP_BONUS"), typeName, value);
				break;
			// GUTS_UP is one of the count-style types: its value is shown rounded and unscaled.
			case Type.GUTS_UP:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_GUTS_UP"), typeName, value3);
				break;
			// The single-element BREAK entries take value, so their _value is read as a fraction.
			case Type.FIRE_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_BREAK"), typeName, value);
				break;
			case Type.WATER_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WATER_BREAK"), typeName, value);
				break;
			case Type.WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WIND_BREAK"), typeName, value);
				break;
			case Type.LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_LIGHT_BREAK"), typeName, value);
				break;
			case Type.DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_DARK_BREAK"), typeName, value);
				break;
			// FEEBLE entries follow the same percentage formatting as BREAK.
			case Type.FIRE_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_FEEBLE"), typeName, value);
				break;
			case Type.WATER_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WATER_FEEBLE"), typeName, value);
				break;
			case Type.WIND_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WIND_FEEBLE"), typeName, value);
				break;
			case Type.LIGHT_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_LIGHT_FEEBLE"), typeName, value);
				break;
			case Type.DARK_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_DARK_FEEBLE"), typeName, value);
				break;
			// The three weapon souls format like the element souls, with one decimal after scaling
			// by 100.
			case Type.SLASH_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_SLASH_SOUL"), typeName, value);
				break;
			case Type.STAB_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_STAB_SOUL"), typeName, value);
				break;
			case Type.STRIKE_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_STRIKE_SOUL"), typeName, value);
				break;
			// Ten two-element soul cases, each with its own template key and the same
			// name-plus-percentage arguments.
			case Type.FIRE_WATER_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_WATER_SOUL"), typeName, value);
				break;
			case Type.FIRE_WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_WIND_SOUL"), typeName, value);
				break;
			case Type.FIRE_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_LIGHT_SOUL"), typeName, value);
				break;
			case Type.FIRE_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_DARK_SOUL"), typeName, value);
				break;
			case Type.WATER_WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WATER_WIND_SOUL"), typeName, value);
				break;
			case Type.WATER_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WATER_LIGHT_SOUL"), typeName, value);
				break;
			case Type.WATER_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WATER_DARK_SOUL"), typeName, value);
				break;
			case Type.WIND_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WIND_LIGHT_SOUL"), typeName, value);
				break;
			case Type.WIND_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WIND_DARK_SOUL"), typeName, value);
				break;
			case Type.LIGHT_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_LIGHT_DARK_SOUL"), typeName, value);
				break;
			// Ten two-element break cases, built exactly like the combined souls above but with
			// BREAK keys.
			case Type.FIRE_WATER_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_WATER_BREAK"), typeName, value);
				break;
			case Type.FIRE_WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_WIND_BREAK"), typeName, value);
				break;
			case Type.FIRE_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_LIGHT_BREAK"), typeName, value);
				break;
			case Type.FIRE_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_DARK_BREAK"), typeName, value);
				break;
			case Type.WATER_WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WATER_WIND_BREAK"), typeName, value);
				break;
			case Type.WATER_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WATER_LIGHT_BREAK"), typeName, value);
				break;
			case Type.WATER_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WATER_DARK_BREAK"), typeName, value);
				break;
			case Type.WIND_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WIND_LIGHT_BREAK"), typeName, value);
				break;
			case Type.WIND_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WIND_DARK_BREAK"), typeName, value);
				break;
			case Type.LIGHT_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_LIGHT_DARK_BREAK"), typeName, value);
				break;
			// ICREASE cases pass a percentage too, so a value of 0.05f reads as "5.0".
			case Type.FIRE_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_FIRE_ICREASE"), typeName, value);
				break;
			case Type.WATER_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WATER_ICREASE"), typeName, value);
				break;
			case Type.WIND_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WIND_ICREASE"), typeName, value);
				break;
			case Type.LIGHT_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_LIGHT_ICREASE"), typeName, value);
				break;
			case Type.DARK_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_DARK_ICREASE"), typeName, value);
				break;
			// COUNTRY_SOUL formats like the element souls, as a one-decimal percentage.
			case Type.COUNTRY_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_COUNTRY_SOUL"), typeName, value);
				break;
			// PARALYSIS_2 is count-style and passes the rounded raw value, unlike the percentage
			// types around it.
			case Type.PARALYSIS_2:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_PARALYSIS_2"), typeName, value3);
				break;
			// EXTEND_TIME also passes value3, so a value of 10f appears as "10".
			case Type.EXTEND_TIME:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_EXTEND_TIME"), typeName, value3);
				break;
			// The returned text is used as stored: it is not run through string.Format, so any
			// braces in it are kept literally and no name or value is added.
			case Type.WAIT_FOR_UPDATE:
				description = Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_WAIT_FOR_UPDATE");
				break;
			// NONE shares the default branch, so it and any unlisted value both produce an empty
			// string.
			case Type.NONE:
			default:
				description = string.Empty;
				break;
		}
		// Never null when the localization calls return strings, since description starts as
		// string.Empty and each branch assigns it.
		return description;
	}

	/// <summary>
	/// Compact variant of Description. It passes no skill name, so each template's {0} is the value
	/// itself. Count-style types get the rounded raw value and the rest get a one-decimal
	/// percentage. Unlike Description, the secondary value is shown as a whole, floored percentage.
	/// PARALYSIS also ignores the paralysis_v2 flag and always uses one template.
	/// </summary>
	public static string ShortDescription(Type _type, float _value, float _value2 = 0.0f)
	{
		// Percentage with one decimal, as in Description. For example, 0.075f gives "7.5".
		string value = (_value * 100).ToString("N1");
		// Math.Floor drops the fraction before N0, so 0.259f becomes 25.9, then 25, and prints as
		// "25". Rounding would give "26". Description would show "25.9" for the same input. For
		// negatives the floor moves down: -0.051f prints as "-6".
		string value2 = Math.Floor(_value2 * 100).ToString("N0");
		// Rounded raw value, used by the count-style types below. For example, 45.4f gives "45".
		string value3 = _value.ToString("N0");
		string description = string.Empty;

		// Every template here receives at most two arguments, and only the HEAL v2 case passes
		// two. Any other template must reference {0} only.
		switch (_type)
		{
			// Single-element souls pass only the percentage string as {0}.
			case Type.FIRE_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_SOUL"), value);
				break;
			case Type.WATER_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WATER_SOUL"), value);
				break;
			case Type.WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WIND_SOUL"), value);
				break;
			case Type.LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_LIGHT_SOUL"), value);
				break;
			case Type.DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_DARK_SOUL"), value);
				break;
			// HEAL still follows seed_skill_heal_v2 here, read from the cache at call time like
			// the other methods.
			case Type.HEAL:
				_value = _value / 10 * 10;
				if (Common.instance.cache.consts.b("seed_skill_heal_v2"))
				{
					// V2 order is floored percentage first, then rounded amount. For example,
					// _value2 0.3f and _value 120f give "30" and "120".
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_HEAL_V2"), value2, value3);
				}
				else
				{
					// Without the flag, only the rounded primary amount is passed.
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_HEAL"), value3);
				}
				break;
			case Type.TERROR:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_TERROR"), value);
				break;
			// One template for PARALYSIS regardless of paralysis_v2, filled with the rounded
			// count.
			case Type.PARALYSIS:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_ARALYSIS"), value3);
				break;
			// Percentage form: 0.2f shows as "20.0".
			case Type.SP_DROP_BONUS:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_SP_DROP_BONUS"), value);
				break;
			// Rounded, unscaled value as {0}.
			case Type.GUTS_UP:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_GUTS_UP"), value3);
				break;
			// Element BREAK cases pass the one-decimal percentage.
			case Type.FIRE_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_BREAK"), value);
				break;
			case Type.WATER_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WATER_BREAK"), value);
				break;
			case Type.WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WIND_BREAK"), value);
				break;
			case Type.LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_LIGHT_BREAK"), value);
				break;
			case Type.DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_DARK_BREAK"), value);
				break;
			// FEEBLE cases follow the same single-argument percentage pattern.
			case Type.FIRE_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_FEEBLE"), value);
				break;
			case Type.WATER_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WATER_FEEBLE"), value);
				break;
			case Type.WIND_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WIND_FEEBLE"), value);
				break;
			case Type.LIGHT_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_LIGHT_FEEBLE"), value);
				break;
			case Type.DARK_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_DARK_FEEBLE"), value);
				break;
			// Weapon souls use the percentage string like the element souls.
			case Type.SLASH_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_SLASH_SOUL"), value);
				break;
			case Type.STAB_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_STAB_SOUL"), value);
				break;
			case Type.STRIKE_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_STRIKE_SOUL"), value);
				break;
			// Combined souls pass only the percentage.
			case Type.FIRE_WATER_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_WATER_SOUL"), value);
				break;
			case Type.FIRE_WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_WIND_SOUL"), value);
				break;
			case Type.FIRE_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_LIGHT_SOUL"), value);
				break;
			case Type.FIRE_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_DARK_SOUL"), value);
				break;
			case Type.WATER_WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WATER_WIND_SOUL"), value);
				break;
			case Type.WATER_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WATER_LIGHT_SOUL"), value);
				break;
			case Type.WATER_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WATER_DARK_SOUL"), value);
				break;
			case Type.WIND_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WIND_LIGHT_SOUL"), value);
				break;
			case Type.WIND_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WIND_DARK_SOUL"), value);
				break;
			case Type.LIGHT_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_LIGHT_DARK_SOUL"), value);
				break;
			// Combined breaks pass only the percentage.
			case Type.FIRE_WATER_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_WATER_BREAK"), value);
				break;
			case Type.FIRE_WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_WIND_BREAK"), value);
				break;
			case Type.FIRE_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_LIGHT_BREAK"), value);
				break;
			case Type.FIRE_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_DARK_BREAK"), value);
				break;
			case Type.WATER_WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WATER_WIND_BREAK"), value);
				break;
			case Type.WATER_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WATER_LIGHT_BREAK"), value);
				break;
			case Type.WATER_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WATER_DARK_BREAK"), value);
				break;
			case Type.WIND_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WIND_LIGHT_BREAK"), value);
				break;
			case Type.WIND_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WIND_DARK_BREAK"), value);
				break;
			case Type.LIGHT_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_LIGHT_DARK_BREAK"), value);
				break;
			// ICREASE cases show a one-decimal percentage.
			case Type.FIRE_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_FIRE_ICREASE"), value);
				break;
			case Type.WATER_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WATER_ICREASE"), value);
				break;
			case Type.WIND_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WIND_ICREASE"), value);
				break;
			case Type.LIGHT_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_LIGHT_ICREASE"), value);
				break;
			case Type.DARK_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_DARK_ICREASE"), value);
				break;
			// COUNTRY_SOUL shows a percentage.
			case Type.COUNTRY_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_COUNTRY_SOUL"), value);
				break;
			// Rounded count, matching Description's choice for this type.
			case Type.PARALYSIS_2:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_PARALYSIS_2"), value3);
				break;
			// Rounded count for EXTEND_TIME.
			case Type.EXTEND_TIME:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_EXTEND_TIME"), value3);
				break;
			// Returned without formatting, so braces in the stored text are not interpreted.
			case Type.WAIT_FOR_UPDATE:
				description = Localization.instance.Get("C_SEEDSKILL_INFO_S_SKILL_WAIT_FOR_UPDATE");
				break;
			// Empty for NONE and for any value outside the listed cases.
			case Type.NONE:
			default:
				description = string.Empty;
				break;
		}
		return description;
	}

	/// <summary>
	/// Effect text without numbers: each template gets only the skill name as {0}, so templates
	/// here must not reference {1} or higher. HEAL and PARALYSIS still switch templates on their
	/// flags, read at call time, so this text stays in step with the variant Description would
	/// pick.
	/// </summary>
	public static string OnlyDescription(Type _type)
	{
		// Name comes from the static table, so it is empty for NONE or an unmapped value. Those
		// types return an empty string before it is used anyway.
		string typeName = Name(_type);
		string description = string.Empty;

		switch (_type)
		{
			// Single-element souls pass the name alone.
			case Type.FIRE_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_SOUL"), typeName);
				break;
			case Type.WATER_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WATER_SOUL"), typeName);
				break;
			case Type.WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WIND_SOUL"), typeName);
				break;
			case Type.LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_LIGHT_SOUL"), typeName);
				break;
			case Type.DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_DARK_SOUL"), typeName);
				break;
			// Chooses the HEAL wording with the same flag Description uses, so the unnumbered and
			// numbered texts describe the same variant.
			case Type.HEAL:
				if (Common.instance.cache.consts.b("seed_skill_heal_v2"))
				{
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_HEAL_V2"), typeName);
				}
				else
				{
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_HEAL"), typeName);
				}
				break;
			case Type.TERROR:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_TERROR"), typeName);
				break;
			case Type.PARALYSIS:
				// Same paralysis_v2 check as Description, so both methods show matching wording
				// for either setting.
				if (Common.instance.cache.consts.b("paralysis_v2"))
				{
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_ARALYSIS_V2"), typeName);
				}
				else
				{
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_ARALYSIS"), typeName);
				}
				break;
			// Name-only template for the drop bonus.
			case Type.SP_DROP_BONUS:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_SP_DROP_BONUS"), typeName);
				break;
			// GUTS_UP passes just the name.
			case Type.GUTS_UP:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_GUTS_UP"), typeName);
				break;
			// Element BREAK cases pass just the name.
			case Type.FIRE_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_BREAK"), typeName);
				break;
			case Type.WATER_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WATER_BREAK"), typeName);
				break;
			case Type.WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WIND_BREAK"), typeName);
				break;
			case Type.LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_LIGHT_BREAK"), typeName);
				break;
			case Type.DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_DARK_BREAK"), typeName);
				break;
			// FEEBLE cases pass just the name.
			case Type.FIRE_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_FEEBLE"), typeName);
				break;
			case Type.WATER_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WATER_FEEBLE"), typeName);
				break;
			case Type.WIND_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WIND_FEEBLE"), typeName);
				break;
			case Type.LIGHT_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_LIGHT_FEEBLE"), typeName);
				break;
			case Type.DARK_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_DARK_FEEBLE"), typeName);
				break;
			// Weapon souls pass just the name.
			case Type.SLASH_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_SLASH_SOUL"), typeName);
				break;
			case Type.STAB_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_STAB_SOUL"), typeName);
				break;
			case Type.STRIKE_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_STRIKE_SOUL"), typeName);
				break;
			// Combined souls pass just the name.
			case Type.FIRE_WATER_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_WATER_SOUL"), typeName);
				break;
			case Type.FIRE_WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_WIND_SOUL"), typeName);
				break;
			case Type.FIRE_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_LIGHT_SOUL"), typeName);
				break;
			case Type.FIRE_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_DARK_SOUL"), typeName);
				break;
			case Type.WATER_WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WATER_WIND_SOUL"), typeName);
				break;
			case Type.WATER_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WATER_LIGHT_SOUL"), typeName);
				break;
			case Type.WATER_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WATER_DARK_SOUL"), typeName);
				break;
			case Type.WIND_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WIND_LIGHT_SOUL"), typeName);
				break;
			case Type.WIND_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WIND_DARK_SOUL"), typeName);
				break;
			case Type.LIGHT_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_LIGHT_DARK_SOUL"), typeName);
				break;
			// Combined breaks pass just the name.
			case Type.FIRE_WATER_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_WATER_BREAK"), typeName);
				break;
			case Type.FIRE_WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_WIND_BREAK"), typeName);
				break;
			case Type.FIRE_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_LIGHT_BREAK"), typeName);
				break;
			case Type.FIRE_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_DARK_BREAK"), typeName);
				break;
			case Type.WATER_WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WATER_WIND_BREAK"), typeName);
				break;
			case Type.WATER_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WATER_LIGHT_BREAK"), typeName);
				break;
			case Type.WATER_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WATER_DARK_BREAK"), typeName);
				break;
			case Type.WIND_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WIND_LIGHT_BREAK"), typeName);
				break;
			case Type.WIND_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WIND_DARK_BREAK"), typeName);
				break;
			case Type.LIGHT_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_LIGHT_DARK_BREAK"), typeName);
				break;
			// ICREASE cases pass just the name.
			case Type.FIRE_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_FIRE_ICREASE"), typeName);
				break;
			case Type.WATER_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WATER_ICREASE"), typeName);
				break;
			case Type.WIND_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WIND_ICREASE"), typeName);
				break;
			case Type.LIGHT_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_LIGHT_ICREASE"), typeName);
				break;
			case Type.DARK_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_DARK_ICREASE"), typeName);
				break;
			// COUNTRY_SOUL passes just the name.
			case Type.COUNTRY_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_COUNTRY_SOUL"), typeName);
				break;
			// PARALYSIS_2 has a single template with no flag check.
			case Type.PARALYSIS_2:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_PARALYSIS_2"), typeName);
				break;
			// EXTEND_TIME passes just the name.
			case Type.EXTEND_TIME:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_EXTEND_TIME"), typeName);
				break;
			// Plain localized text with no placeholders filled.
			case Type.WAIT_FOR_UPDATE:
				description = Localization.instance.Get("C_SEEDSKILL_ONLY_INFO_SKILL_WAIT_FOR_UPDATE");
				break;
			// Empty result for NONE and for any unlisted value.
			case Type.NONE:
			default:
				description = string.Empty;
				break;
		}
		return description;
	}

	/// <summary>
	/// Message text built like Description, using the same three formatted values and name-first
	/// argument order, but from the MES template keys. PARALYSIS uses one template and ignores
	/// paralysis_v2. WAIT_FOR_UPDATE gives an empty string here rather than localized text.
	/// </summary>
	public static string AnimationMessage(Type _type, float _value, float _value2 = 0.0f)
	{
		// One-decimal percentage. For example, 0.3f gives "30.0".
		string value = (_value * 100).ToString("N1");
		// Secondary percentage, only consumed by the HEAL v2 template.
		string value2 = (_value2 * 100).ToString("N1");
		// Rounded raw value for count-style types.
		string value3 = _value.ToString("N0");
		// Name for argument {0}, fetched before the switch so each formatted case can share it.
		string typeName = Name(_type);
		string description = string.Empty;

		switch (_type)
		{
			// Single-element souls pass the name and the percentage.
			case Type.FIRE_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_SOUL"), typeName, value);
				break;
			case Type.WATER_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WATER_SOUL"), typeName, value);
				break;
			case Type.WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WIND_SOUL"), typeName, value);
				break;
			case Type.LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_LIGHT_SOUL"), typeName, value);
				break;
			case Type.DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_DARK_SOUL"), typeName, value);
				break;
			// HEAL follows the seed_skill_heal_v2 flag, as the other methods do.
			case Type.HEAL:
				_value = _value / 10 * 10;
				if (Common.instance.cache.consts.b("seed_skill_heal_v2"))
				{
					// Three arguments: name, secondary percentage, then rounded primary amount.
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_HEAL_V2"), typeName, value2, value3);
				}
				else
				{
					// Without the flag, only the name and the rounded amount are passed.
					description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_HEAL"), typeName, value3);
				}
				break;
			case Type.TERROR:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_TERROR"), typeName, value);
				break;
			// One template for PARALYSIS with the rounded count, whatever paralysis_v2 holds.
			case Type.PARALYSIS:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_ARALYSIS"), typeName, value3);
				break;
			// Percentage form for the drop bonus.
			case Type.SP_DROP_BONUS:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_SP_DROP_BONUS"), typeName, value);
				break;
			// Rounded count for GUTS_UP.
			case Type.GUTS_UP:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_GUTS_UP"), typeName, value3);
				break;
			// Element BREAK cases show the percentage.
			case Type.FIRE_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_BREAK"), typeName, value);
				break;
			case Type.WATER_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WATER_BREAK"), typeName, value);
				break;
			case Type.WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WIND_BREAK"), typeName, value);
				break;
			case Type.LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_LIGHT_BREAK"), typeName, value);
				break;
			case Type.DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_DARK_BREAK"), typeName, value);
				break;
			// FEEBLE cases show the percentage.
			case Type.FIRE_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_FEEBLE"), typeName, value);
				break;
			case Type.WATER_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WATER_FEEBLE"), typeName, value);
				break;
			case Type.WIND_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WIND_FEEBLE"), typeName, value);
				break;
			case Type.LIGHT_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_LIGHT_FEEBLE"), typeName, value);
				break;
			case Type.DARK_FEEBLE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_DARK_FEEBLE"), typeName, value);
				break;
			// Weapon souls show the percentage.
			case Type.SLASH_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_SLASH_SOUL"), typeName, value);
				break;
			case Type.STAB_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_STAB_SOUL"), typeName, value);
				break;
			case Type.STRIKE_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_STRIKE_SOUL"), typeName, value);
				break;
			// Combined souls show the percentage.
			case Type.FIRE_WATER_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_WATER_SOUL"), typeName, value);
				break;
			case Type.FIRE_WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_WIND_SOUL"), typeName, value);
				break;
			case Type.FIRE_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_LIGHT_SOUL"), typeName, value);
				break;
			case Type.FIRE_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_DARK_SOUL"), typeName, value);
				break;
			case Type.WATER_WIND_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WATER_WIND_SOUL"), typeName, value);
				break;
			case Type.WATER_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WATER_LIGHT_SOUL"), typeName, value);
				break;
			case Type.WATER_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WATER_DARK_SOUL"), typeName, value);
				break;
			case Type.WIND_LIGHT_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WIND_LIGHT_SOUL"), typeName, value);
				break;
			case Type.WIND_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WIND_DARK_SOUL"), typeName, value);
				break;
			case Type.LIGHT_DARK_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_LIGHT_DARK_SOUL"), typeName, value);
				break;
			// Combined breaks show the percentage.
			case Type.FIRE_WATER_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_WATER_BREAK"), typeName, value);
				break;
			case Type.FIRE_WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_WIND_BREAK"), typeName, value);
				break;
			case Type.FIRE_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_LIGHT_BREAK"), typeName, value);
				break;
			case Type.FIRE_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_DARK_BREAK"), typeName, value);
				break;
			case Type.WATER_WIND_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WATER_WIND_BREAK"), typeName, value);
				break;
			case Type.WATER_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WATER_LIGHT_BREAK"), typeName, value);
				break;
			case Type.WATER_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WATER_DARK_BREAK"), typeName, value);
				break;
			case Type.WIND_LIGHT_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WIND_LIGHT_BREAK"), typeName, value);
				break;
			case Type.WIND_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WIND_DARK_BREAK"), typeName, value);
				break;
			case Type.LIGHT_DARK_BREAK:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_LIGHT_DARK_BREAK"), typeName, value);
				break;
			// ICREASE cases show the percentage.
			case Type.FIRE_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_FIRE_ICREASE"), typeName, value);
				break;
			case Type.WATER_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WATER_ICREASE"), typeName, value);
				break;
			case Type.WIND_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_WIND_ICREASE"), typeName, value);
				break;
			case Type.LIGHT_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_LIGHT_ICREASE"), typeName, value);
				break;
			case Type.DARK_ICREASE:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_DARK_ICREASE"), typeName, value);
				break;
			// COUNTRY_SOUL shows the percentage.
			case Type.COUNTRY_SOUL:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_COUNTRY_SOUL"), typeName, value);
				break;
			// Rounded count for PARALYSIS_2.
			case Type.PARALYSIS_2:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_PARALYSIS_2"), typeName, value3);
				break;
			// Rounded count for EXTEND_TIME.
			case Type.EXTEND_TIME:
				description = string.Format(Localization.instance.Get("C_SEEDSKILL_INFO_SKILL_MES_EXTEND_TIME"), typeName, value3);
				break;
			// NONE, WAIT_FOR_UPDATE and anything unlisted all produce an empty string, so callers
			// can treat an empty result as "no message".
			case Type.NONE:
			case Type.WAIT_FOR_UPDATE:
			default:
				description = string.Empty;
				break;
		}

		// Returns string.Empty unless a case above assigned a formatted template.
		return description;
	}
}
