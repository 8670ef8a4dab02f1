/*
 * Describes powerup items, each a Type and a Rank, and keeps a fixed table of fifteen built on
 * first use. Get looks up an item in that table by id, and HasCount reads how many the user holds.
 * The two rate methods map the item's rank and a category id to a bonus rate.
 */
using System;
using System.Collections.Generic;

public class PowerupItem {

	public int id;
	public Type type;
	public Rank rank;
	public string name;
	public float rate;

	public enum Type {
		Fire  = 1,
		Water = 2,
		Wind  = 3,
		Light = 4,
		Dark  = 5
	}

	public enum Rank {
		Seed   = 1,
		Bud    = 2,
		Flower = 3
	}
	
	/// <summary>
	/// Built once by All; localized names are read at that time and not refreshed.
	/// </summary>
	private static List<PowerupItem>	cache;

	
	public PowerupItem(int _id, Type _type, Rank _rank, string _name)
	{
		id		= _id;
		type	= _type;
		rank	= _rank;
		name	= _name;
	}
	
	public static PowerupItem Get(int _id)
	{
		List<PowerupItem> all = All ();
		
		foreach(PowerupItem powerupItem in all) {
			if( powerupItem.id == _id ){
				return powerupItem;
			}
		}
		// No match, e.g. id 0 or 16, gives null.
		return null;
	}
	
	public static List<PowerupItem> All()
	{
		if (cache == null) {
			cache = new List<PowerupItem> ();
			// Ids follow (rank - 1) * 5 + type, e.g. Water Bud is (2 - 1) * 5 + 2 = 7.
			cache.Add(new PowerupItem(  1, Type.Fire, Rank.Seed  , Localization.instance.Get("C_POWERUPITEM_CONST_FIRE_SEED_NAME" )));
			cache.Add(new PowerupItem(  2, Type.Water,Rank.Seed  , Localization.instance.Get("C_POWERUPITEM_CONST_WATER_SEED_NAME")));
			cache.Add(new PowerupItem(  3, Type.Wind, Rank.Seed  , Localization.instance.Get("C_POWERUPITEM_CONST_WIND_SEED_NAME" )));
			cache.Add(new PowerupItem(  4, Type.Light,Rank.Seed  , Localization.instance.Get("C_POWERUPITEM_CONST_LIGHT_SEED_NAME")));
			cache.Add(new PowerupItem(  5, Type.Dark, Rank.Seed  , Localization.instance.Get("C_POWERUPITEM_CONST_DARK_SEED_NAME" )));
			cache.Add(new PowerupItem(  6, Type.Fire, Rank.Bud   , Localization.instance.Get("C_POWERUPITEM_CONST_FIRE_BUD_NAME"  )));
			cache.Add(new PowerupItem(  7, Type.Water,Rank.Bud   , Localization.instance.Get("C_POWERUPITEM_CONST_WATER_BUD_NAME" )));
			cache.Add(new PowerupItem(  8, Type.Wind, Rank.Bud   , Localization.instance.Get("C_POWERUPITEM_CONST_WIND_BUD_NAME"  )));
			cache.Add(new PowerupItem(  9, Type.Light,Rank.Bud   , Localization.instance.Get("C_POWERUPITEM_CONST_LIGHT_BUD_NAME" )));
			cache.Add(new PowerupItem( 10, Type.Dark, Rank.Bud   , Localization.instance.Get("C_POWERUPITEM_CONST_DARK_BUD_NAME"  )));
			cache.Add(new PowerupItem( 11, Type.Fire, Rank.Flower, Localization.instance.Get("C_POWERUPITEM_CONST_FIRE_FLOWER_NAME")));
			cache.Add(new PowerupItem( 12, Type.Water,Rank.Flower, Localization.instance.Get("C_POWERUPITEM_CONST_WATER_FLOWER_NAME")));
			cache.Add(new PowerupItem( 13, Type.Wind, Rank.Flower, Localization.instance.Get("C_POWERUPITEM_CONST_WIND_FLOWER_NAME" )));
			cache.Add(new PowerupItem( 14, Type.Light,Rank.Flower, Localization.instance.Get("C_POWERUPITEM_CONST_LIGHT_FLOWER_NAME")));
			cache.Add(new PowerupItem( 15, Type.Dark, Rank.Flower, Localization.instance.Get("C_POWERUPITEM_CONST_DARK_FLOWER_NAME" )));
		}
		return cache;
	}

	public long HasCount() {
		// Reads the user's powerup_items entry keyed by the id as a string, 0 when absent.
		return Common.instance.user.doc("powerup_items").l(id.ToString(), 0);
	}

	public float GetRateForSkill(Skill.LevelCategory _levelCategory) {
		// The result is also stored in rate. Category 1 accepts every rank, 2 only Bud and Flower,
		// and 3 only Flower. Any other case leaves 0, e.g. a Seed in category 2.
		rate	= 0;
		switch (_levelCategory.id) {
		case 1:
			switch (rank) {
			case Rank.Seed	: rate = 0.5f; break;
			case Rank.Bud	: rate = 1.0f; break;
			case Rank.Flower: rate = 2.0f; break;
			}
			break;
		case 2:
			switch (rank) {
			case Rank.Bud	: rate = 0.5f; break;
			case Rank.Flower: rate = 1.0f; break;
			}
			break;
		case 3:
			switch (rank) {
			case Rank.Flower: rate = 0.5f; break;
			}
			break;
		}
		return rate;
	}

	public float GetRateForMonster(ScaleCategory _scaleCategory) {
		
		// Same rank pattern as the skill rates with smaller values, e.g. Flower gives 0.10, 0.05
		// or 0.02 for categories 1 to 3; unlike GetRateForSkill it leaves rate untouched.
		switch (_scaleCategory.id) {
		case 1:
			switch (rank) {
			case Rank.Seed	: return 0.02f;
			case Rank.Bud	: return 0.05f;
			case Rank.Flower: return 0.10f;
			}
			break;
		case 2:
			switch (rank) {
			case Rank.Bud	: return 0.02f;
			case Rank.Flower: return 0.05f;
			}
			break;
		case 3:
			switch (rank) {
			case Rank.Flower: return 0.02f;
			}
			break;
		}
		return 0;
	}
}
