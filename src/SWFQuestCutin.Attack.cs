using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// カットインの攻撃: the chain's attack power lands on every monster, the seed skills of the chained
// monsters take effect, and the cut-in ends, which resumes the quest.
public partial class SWFQuestCutin {

	IEnumerator EnDamage() {
		// Every monster still standing takes the chain's total, at least 1.
		int _damage = Mathf.Max((int)attackPower, 1);
		foreach(Monster _monster in LivingMonsters()) {
			_monster.Damaged(_damage);
		}

		// The skills act on what the attack left standing.
		foreach(SeedControllerPanel _panel in seedControllerPanels) {
			ApplySeedSkill(_panel);
		}

		Terminate();
		yield break;
	}

	List<Monster> LivingMonsters() {
		var _monsters = new List<Monster>();
		foreach(Monster _monster in quest.monsters) {
			if(_monster != null && _monster.IsTargetable() && !_monster.act.isAlreadyDead()) {
				_monsters.Add(_monster);
			}
		}
		return _monsters;
	}

	List<Unit> LivingUnits() {
		var _units = new List<Unit>();
		foreach(Unit _unit in quest.units) {
			if(_unit != null && !_unit.IsDead() && !_unit.act.isAlreadyDead()) {
				_units.Add(_unit);
			}
		}
		return _units;
	}

	// The strength of a seed skill, with the quest-wide alternative value when the monster has
	// one (as ShowSkillString shows it).
	float SkillValue(Document _document, string _key) {
		string _percentStr = quest.questExecuteDocument.doc("seed_attribute_rates").s("seed_skill_value_percent", string.Empty);
		if(_percentStr != string.Empty && _document.has(_key + "_" + _percentStr)) {
			return _document.f(_key + "_" + _percentStr);
		}
		return _document.f(_key);
	}

	void ApplySeedSkill(SeedControllerPanel _panel) {
		Document _document = _panel.monsterDocument;
		int _skillId = _document.i("seed_skill_id");
		float _value = SkillValue(_document, "seed_skill_value");
		float _value2 = SkillValue(_document, "seed_skill_value2");
		// Only a skill whose banner could show (its condition holds now) takes effect.
		if(! IsSkillActive(_skillId, _value)) {
			return;
		}

		SeedSkill.Type _type = (SeedSkill.Type)_skillId;
		switch(_type) {
		case SeedSkill.Type.NONE:
		case SeedSkill.Type.WAIT_FOR_UPDATE:
			break;
		case SeedSkill.Type.HEAL:
			// v2: a share of each unit's max HP (value2) plus value; otherwise value HP.
			bool _v2 = common.cache.consts.b("seed_skill_heal_v2");
			foreach(Unit _unit in LivingUnits()) {
				int _heal = (int)_value;
				if(_v2) {
					_heal += (int)(_unit.maxHp * _value2);
				}
				if(0 < _heal) {
					_unit.Healed(_heal);
				}
			}
			break;
		case SeedSkill.Type.TERROR:
			// Monsters' attack drops to 1 - value of normal (weakRate), never raised back.
			float _weakRate = 1f - _value;
			foreach(Monster _monster in LivingMonsters()) {
				if(_weakRate < _monster.weakRate) {
					_monster.weakRate = _weakRate;
					_monster.AddPieceIcon("icon-atkdown", 0, false);
				}
			}
			break;
		case SeedSkill.Type.PARALYSIS:
			// Every monster stops for value seconds; once per wave.
			foreach(Monster _monster in LivingMonsters()) {
				Paralyze(_monster, _value);
			}
			isParalysisAvailable = false;
			break;
		case SeedSkill.Type.PARALYSIS_2:
			// The front-most monster stops for value seconds; twice per wave.
			Monster _front = null;
			foreach(Monster _monster in LivingMonsters()) {
				if(_front == null || _monster.Range.frontX < _front.Range.frontX) {
					_front = _monster;
				}
			}
			if(_front != null) {
				Paralyze(_front, _value);
			}
			isParalysis2Count++;
			break;
		case SeedSkill.Type.EXTEND_TIME:
			// value more seconds before the wave's time limit; once per wave.
			quest.waveSecForTimeLimit -= _value;
			isExtendTimeCount++;
			break;
		case SeedSkill.Type.SP_DROP_BONUS:
			// Power rewards drop 1 + value times as much for the rest of the quest.
			quest.powerupButton.bonusRate = Mathf.Max(quest.powerupButton.bonusRate, 1f + _value);
			quest.mainCharacter.AddPieceIcon("icon-drop", 0, false);
			break;
		case SeedSkill.Type.GUTS_UP:
			// value levels for each of the player's units.
			foreach(Unit _unit in LivingUnits()) {
				for(int _i = 0; _i < Mathf.RoundToInt(_value); _i++) {
					_unit.LevelUp();
				}
			}
			break;
		case SeedSkill.Type.COUNTRY_SOUL:
			// Units of the seed's unit's country attack 1 + value times as hard.
			int _countryId = _panel.unitDocument.i("country_id");
			foreach(Unit _unit in LivingUnits()) {
				if(_unit.document.i("country_id") == _countryId) {
					_unit.SetUpgradeAtRate(1f + _value);
				}
			}
			break;
		default:
			ApplyAttributeSkill(_type, _value);
			break;
		}
	}

	// The skills named <ATTR>[_<ATTR>]_<KIND> and <WEAPON>_SOUL: SOUL makes the units of those
	// attributes (or that weapon) attack 1 + value times as hard, BREAK raises every unit's rate
	// against those attributes by value, FEEBLE and ICREASE set the quest's attribute effects.
	void ApplyAttributeSkill(SeedSkill.Type _type, float _value) {
		string[] _parts = _type.ToString().Split('_');
		string _kind = _parts[_parts.Length - 1];
		var _attrs = new List<Attr>();
		var _weapons = new List<Weapon>();
		for(int _i = 0; _i < _parts.Length - 1; _i++) {
			switch(_parts[_i]) {
			case "FIRE":   _attrs.Add(Attr.Fire);      break;
			case "WATER":  _attrs.Add(Attr.Water);     break;
			case "WIND":   _attrs.Add(Attr.Wind);      break;
			case "LIGHT":  _attrs.Add(Attr.Light);     break;
			case "DARK":   _attrs.Add(Attr.Dark);      break;
			case "SLASH":  _weapons.Add(Weapon.Slash); break;
			case "STAB":   _weapons.Add(Weapon.Rush);  break;
			case "STRIKE": _weapons.Add(Weapon.Hit);   break;
			}
		}

		switch(_kind) {
		case "SOUL":
			foreach(Unit _unit in LivingUnits()) {
				if(_attrs.Contains(_unit.attr) || _weapons.Contains(_unit.weapon)) {
					_unit.SetUpgradeAtRate(1f + _value);
				}
			}
			break;
		case "BREAK":
			foreach(Unit _unit in LivingUnits()) {
				foreach(Attr _attr in _attrs) {
					_unit.SetUpgradeAttrRate(_attr, _value);
				}
			}
			break;
		case "FEEBLE":
			foreach(Attr _attr in _attrs) {
				quest.SetFeebleEffect(_attr, _value);
			}
			break;
		case "ICREASE":
			foreach(Attr _attr in _attrs) {
				quest.SetIcreaseEffect(_attr, _value);
			}
			break;
		}
	}

	// The monster stands shaking until the wave clock passes value seconds from now (Piece's
	// Paralysis act), with the paralysis icon over it.
	void Paralyze(Monster _monster, float _sec) {
		_monster.CancelAct();
		_monster.paralysisUntil = quest.waveSec + _sec;
		_monster.act = Act.Paralysis;
		_monster.AddPieceIcon("icon-paralysis", 0, false);
	}
}
