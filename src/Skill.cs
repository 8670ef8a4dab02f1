/*
 * Models a skill's level as a rank from 1 to 5, chosen by comparing the level against levelTable
 * and capped by MAX_LEVEL. The LevelCategory constructor derives the rank and its localized name.
 * For skills with a recovery attribute, it also finds the powerup item whose type and rank match.
 * Its properties then report how many items reach the next rank and what a powerup would produce.
 * GetLevelCategory reads skill_id and level from a Document, and GetCompositeLevel merges a base
 * skill and a seed skill into a new LevelCategory for ranks 4 and 5.
 */
using System;

public class Skill {
	/// <summary>
	/// The values 1 to 5 line up with LevelCategory.id.
	/// </summary>
	public enum Category {
		MEDIUM = 1,
		GOOD = 2,
		PARTICULARLY_GOOD = 3,
		VERY_GOOD = 4,
		EXCELLENT = 5
	}

	public class LevelCategory {
		public decimal level;
		public int id = 0;
		public int skillId = 0;
		public string name = string.Empty;
		public PowerupItem powerupItem;
		
		// 現状の実装では、スキル強化１回の増加量は常にLEVEL_INCREASE_AMOUNTと等しくなるはず
		public static readonly decimal LEVEL_INCREASE_AMOUNT = 0.5m;
		/// <summary>
		/// Inclusive upper bounds for ranks 1 to 4; any level above the last entry is rank 5.
		/// </summary>
		public static decimal[] levelTable  = new decimal[] {
			15.0m,
			22.5m,
			27.0m,
			30.0m
		};
		
		public bool isMaxLevel {
			get { return level >= Skill.MAX_LEVEL; }
		}
		
		/// <summary>
		/// Ranks 4 and 5 cannot take items; they are the only ranks accepted as composite bases,
		/// and skill 32 is never a base.
		/// </summary>
		public bool powerupableByItem {
			get { return id != 4 && id != 5; }
		}
		
		public bool compositeBaseSelectable {
			get { return (id == 4 || id == 5) && skillId != 32; }
		}
		
		/// <summary>
		/// A seed may be rank 4 or 5 of any skill, or skill 32 at any rank.
		/// </summary>
		public bool compositeSeedSelectable {
			get { return id == (int)Skill.Category.VERY_GOOD ||
				id == (int)Skill.Category.EXCELLENT ||
					skillId == 32 /* オールオーバー */; }
		}
		
		/// <summary>
		/// Zero means not yet computed. For ranks 1 to 3 the loop below runs at least once, because
		/// the constructor placed the level at or below levelTable[id - 1], so a computed value is
		/// never zero.
		/// </summary>
		private int maxItemForNextCategory_ = 0;
		public int maxItemForNextCategory {
			get {
				if (isMaxLevel) return 0;
				if (!powerupableByItem) return 0;
				if (maxItemForNextCategory_ == 0) {
					decimal l = level;
					int i = 0;
					// Counts increments until the level passes the rank's upper bound: level 10.0
					// at rank 1 needs 11 steps (10.0 + 11 × 0.5 = 15.5 > 15.0), while level 15.0
					// needs one.
					while (l <= levelTable[id - 1]) {
						l += LEVEL_INCREASE_AMOUNT;
						++i;
					}
					maxItemForNextCategory_ = i;
				}
				return maxItemForNextCategory_;
			}
		}

		/// <summary>
		/// Returns the name the constructor gives rank id + 1, and an empty string for rank 5 or
		/// any other id.
		/// </summary>
		public string nextCategoryName {
			get {
				switch (id) {
				case 1:
					return Localization.instance.Get("C_SKILL_CONST_SKILL_RANK_SUPERIOR");
				case 2:
					return Localization.instance.Get("C_SKILL_CONST_SKILL_RANK_MORE_SUPERIOR");
				case 3:
					return Localization.instance.Get("C_SKILL_CONST_SKILL_RANK_MOST_SUPERIOR");
				case 4:
					return Localization.instance.Get("C_SKILL_CONST_SKILL_RANK_EXCELLENT");
				default:
					return string.Empty;
				}
			}
		}
		
		public decimal LevelWhenPowerup(int _count) {
			return level + LEVEL_INCREASE_AMOUNT * _count;
		}
		
		public string CategoryWhenPowerup(int _count) {
			// Only an exact match with maxItemForNextCategory switches to the next rank's name;
			// any other count keeps the current name.
			return maxItemForNextCategory == _count ? nextCategoryName : name;
		}
		
		public LevelCategory(decimal _level, int _skillId) {
			level = _level;
			skillId = _skillId;
			var rank = PowerupItem.Rank.Seed;
			var recoveryAttribute = true;
			if (_level <= levelTable[0]) {
				this.id   = 1; 
				this.name = Localization.instance.Get("C_SKILL_CONST_SKILL_RANK_ORDINARY");
				rank = PowerupItem.Rank.Seed;
			} else if (_level <= levelTable[1]) {
				this.id   = 2; 
				this.name = Localization.instance.Get("C_SKILL_CONST_SKILL_RANK_SUPERIOR");
				rank = PowerupItem.Rank.Bud;
			} else if (_level <= levelTable[2]) {
				this.id   = 3;
				this.name = Localization.instance.Get("C_SKILL_CONST_SKILL_RANK_MORE_SUPERIOR");
				rank = PowerupItem.Rank.Flower;
			} else if (_level <= levelTable[3]) {
				this.id   = 4;
				this.name = Localization.instance.Get("C_SKILL_CONST_SKILL_RANK_MOST_SUPERIOR");
			} else {
				this.id   = 5;
				this.name = Localization.instance.Get("C_SKILL_CONST_SKILL_RANK_EXCELLENT");
			}
			
			// An empty type array, as with an unlisted skill id, matches no item, so powerupItem
			// stays null.
			var type = new PowerupItem.Type[] { };
			switch (skillId) {
				case 1  /* 強水圧地砕波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Water }; break;
				case 2  /* 熱殺撃波動 */  : type = new PowerupItem.Type[] { PowerupItem.Type.Fire  }; break;
				case 3  /* スタン波 */    : type = new PowerupItem.Type[] { PowerupItem.Type.Wind  }; break;
				case 4  /* バトルヒート波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Fire  }; break;
				case 5  /* クーリングウェイブ波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Water }; break;
				case 6  /* フリーズビート波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Wind  }; break;
				case 7  /* サンシャインレイ波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Light }; break;
				case 8  /* ミッドナイトディレイ波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Dark  }; break;
				case 9  /* ガードブレイクニードル波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Light }; break;
				case 10 /* ホワイトアウトウェイブ波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Dark  }; break;
				case 11 /* 炎撃波   */: type = new PowerupItem.Type[] { PowerupItem.Type.Fire  }; break;
				case 12 /* 豪水波   */: type = new PowerupItem.Type[] { PowerupItem.Type.Water }; break;
				case 13 /* 風撃波   */: type = new PowerupItem.Type[] { PowerupItem.Type.Wind  }; break;
				case 14 /* 日照り地波 */     : type = new PowerupItem.Type[] { PowerupItem.Type.Light }; break;
				case 15 /* 夕暮れ地波 */     : type = new PowerupItem.Type[] { PowerupItem.Type.Dark  }; break;
				// Skills 16 to 32 clear recoveryAttribute, so they never receive a powerupItem.
				case 16 /* ブレイズヴォイド波 */   : type = new PowerupItem.Type[] { PowerupItem.Type.Fire  }; recoveryAttribute = false; break;
				case 17 /* ボルテックスヴォイド波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Dark };   recoveryAttribute = false; break;
				case 18 /* スパークルスクリーム波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Light };  recoveryAttribute = false; break;
				case 19 /* トルネードブリーズ波 */  : type = new PowerupItem.Type[] { PowerupItem.Type.Water }; recoveryAttribute = false; break;
				case 20 /* フリジットブリーズ波 */  : type = new PowerupItem.Type[] { PowerupItem.Type.Wind  }; recoveryAttribute = false; break;
				case 21 /* ヴォイドフォール波 */   : type = new PowerupItem.Type[] { PowerupItem.Type.Light }; recoveryAttribute = false; break;
				case 22 /* トゥワイライトスクリーム波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Dark };   recoveryAttribute = false; break;
				case 23 /* スクエア波 */    : type = new PowerupItem.Type[] { PowerupItem.Type.Wind }; recoveryAttribute = false; break;
				case 24 /* ステップ波 */    : type = new PowerupItem.Type[] { PowerupItem.Type.Water }; recoveryAttribute = false; break;
				case 25 /* ドント波 */      : type = new PowerupItem.Type[] { PowerupItem.Type.Fire }; recoveryAttribute = false; break;
				case 26 /* ハートシェイク波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Light }; recoveryAttribute = false; break;
				case 27 /* ソウルパニッシュ波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Dark }; recoveryAttribute = false; break;
				case 28 /* ブレイズインテンション波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Fire }; recoveryAttribute = false; break;
				case 29 /* ディバイディングライン波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Light }; recoveryAttribute = false; break;
				case 30 /* エアーマスター波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Wind }; recoveryAttribute = false; break;
				case 31 /* フリーズインテンション波 */: type = new PowerupItem.Type[] { PowerupItem.Type.Water }; recoveryAttribute = false; break;
				case 32 /* オールオーバー波 */: recoveryAttribute = false; break;
			}
			
			if (recoveryAttribute) {
				// Takes the first item in PowerupItem.All() whose type is in the array and whose
				// rank matches the level's rank; ranks 4 and 5 search with the Seed default.
				foreach (var item in PowerupItem.All()) {
					if (Array.IndexOf(type, item.type) < 0) continue;
					if (item.rank != rank) continue;
					powerupItem = item;
					break;
				}
			}
		}
	}
	
	static public readonly decimal MAX_LEVEL = 33.0m;
	
	/// <summary>
	/// The same skill id, or a seed of skill 32, doubles the seed's contribution. Rank 4 bases
	/// divide by 10 and rank 5 bases by 20, and the result is clamped between the base level and
	/// 33.0, so compositing never lowers a level. Example: a rank 4 base at 28.0 with a same-skill
	/// seed at 22.5 gives 28.0 + (22.5 − 2.65) × 2 / 10 = 31.97, which is rank 5. Bases of rank 1
	/// to 3 return null.
	/// </summary>
	static public Skill.LevelCategory GetCompositeLevel(Document baseDoc, Document seedDoc) {
		LevelCategory baseCategory = Skill.GetLevelCategory(baseDoc);
		LevelCategory seedCategory = Skill.GetLevelCategory(seedDoc);
		decimal compatibility = 1.0m;
		if (baseCategory.skillId == seedCategory.skillId || seedCategory.skillId == 32 /*オールオーバー*/) compatibility = 2.0m;
		decimal levelOffset = 0.0m;
		switch (baseCategory.id) {
		case 4:
			levelOffset = (seedCategory.level - 2.65m) * compatibility / 10.0m;
			return new LevelCategory(Math.Max(Math.Min(baseCategory.level + levelOffset, 33.0m), baseCategory.level), baseCategory.skillId);
		case 5:
			levelOffset = (seedCategory.level - 2.65m) * compatibility / 20.0m;
			return new LevelCategory(Math.Max(Math.Min(baseCategory.level + levelOffset, 33.0m), baseCategory.level), baseCategory.skillId);
		}
		return null;
	}
	
	/// <summary>
	/// Missing fields default to skill id 0 and level 0, which gives rank 1 with no powerup item.
	/// </summary>
	static public Skill.LevelCategory GetLevelCategory(Document _doc) {
		int skillId  = _doc.i("skill_id", 0);
		decimal level = _doc.dec("level", 0.0m);
		return new LevelCategory(level, skillId);
	}
}
