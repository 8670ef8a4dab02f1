/*
 * Runs the scripted first quest as coroutines: OnPrepare closes any open story viewer and
 * refreshes the unit panels, then OnShow drives the whole lesson. OnShow alternates story overlays
 * (ids 4 to 10) with simulated cursor taps. It places five units, spawns a first wave of five
 * monsters and a second of ten, and has the player use each seed panel. Rewards from the cached
 * tutorial session are attached to the first wave. The lesson ends with the clear animation and
 * the "OnTutorialQuestFinished" callback. The pause and resume helpers walk tutorialUnits, so they
 * can only run after OnShow's first loop has filled every slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// クエストのチュートリアル進行
public partial class TutorialQuest : MonoBehaviour
{
	public Common common;
	public Quest quest;

	/// <summary>
	/// One slot per unit panel 0 to 4, filled in order by the first placement loop.
	/// </summary>
	private Unit[] tutorialUnits = new Unit[5];
	private List<Monster> tutorialMonsters1 = new List<Monster>();
	private List<Monster> tutorialMonsters2 = new List<Monster>();

	private void Awake()
	{
		common = SingletonAppMonoBehaviour<Common>.instance;
	}

	private Unit AddTutorialUnit(int _panelId)
	{
		// Triggers the panel's click handler as if tapped, then reads back the unit that panel now
		// holds.
		quest.unitControllerPanel[_panelId].OnClick();
		var _unit = quest.unitControllerPanel[_panelId].unit;
		return _unit;
	}

	private void PauseAllTutorialUnit()
	{
		foreach (var _unit in tutorialUnits)
		{
			_unit.PauseAct();
		}
	}

	private void ResumeAllTutorialUnit()
	{
		foreach (var _unit in tutorialUnits)
		{
			_unit.ResumeAct();
		}
	}

	private void PauseAllTutorialMonster()
	{
		foreach (var _monster in tutorialMonsters1)
		{
			// Skips entries that Unity reports as destroyed as well as monsters already dead.
			if (_monster && !_monster.IsDead())
			{
				_monster.PauseAct();
			}
		}
		foreach (var _monster in tutorialMonsters2)
		{
			if (_monster && !_monster.IsDead())
			{
				_monster.PauseAct();
			}
		}
	}

	private CursorParams CreateCursorParams(Vector2 _cursorPosition, Vector2 _touchPanelPosition, Vector2 _touchPanelScale)
	{
		var _params = new CursorParams();
		_params.type = "tap";
		_params.time = 0;
		_params.position = new Vector2(_cursorPosition.x, _cursorPosition.y);
		_params.direction = "down";
		_params.touchPosition = new Vector2(_touchPanelPosition.x, _touchPanelPosition.y);
		_params.touchScale = new Vector2(_touchPanelScale.x, _touchPanelScale.y);
		_params.showIcon = true;
		return _params;
	}

	private void PauseTutorialQuest()
	{
		quest.Pause();
		// クエストの一時停止中に発動した能力が動かないように、エフェクトを消しておく
		quest.ClearPowerEffect();
	}

	private void ResumeTutorialQuest()
	{
		quest.Resume();
	}

	/// <summary>
	/// Pauses the quest and clears ability effects, loads the story page for the id from local data
	/// and polls every 0.1 seconds until it is ready. It then shows it as an overlay without a back
	/// button and waits for the viewer to terminate before resuming the quest.
	/// </summary>
	private IEnumerator ShowNavigator(int _storyId)
	{
		PauseTutorialQuest();
		var _doc = new StoryReadDocument();
		_doc.Load(new PageMessage("id=" + _storyId.ToString()), Document.DataLocation.Local, false);
		while (!_doc.IsPrepared())
		{
			yield return new WaitForSeconds(0.1f);
		}
		var _storyViewer = common.CreateStoryViewer(null, true);
		_storyViewer.asOverlay = true;
		_storyViewer.asSkipPrevButton = false;
		_storyViewer.Prepare(_doc);
		yield return StartCoroutine(_storyViewer.WaitForPrepared());
		_storyViewer.ShowByManual();
		yield return StartCoroutine(_storyViewer.WaitAndTerminate());
		ResumeTutorialQuest();
	}

	private void AddTutorialQuestReward()
	{
		// The cached "tutorial_session" supplies user_monsters and user_skills under "value".
		var _session = common.cache.Get("tutorial_session");

		var _seeds = _session.doc("value").doc("user_skills");
		var _monsters = _session.doc("value").doc("user_monsters");

		foreach (var _monster in _monsters.docList)
		{
			var monsterId = _monster.s("id", string.Empty);
			// Each session monster is given to the first wave-one monster whose document id
			// matches, and that id, parsed as an integer, is marked 1 in seedRewards.
			foreach (var targetMonster in tutorialMonsters1)
			{
				if (targetMonster.document.s("id", string.Empty) == monsterId)
				{
					targetMonster.AddReward(_monster);
					quest.questExecuteDocument.appearTableDocument.seedRewards[int.Parse(monsterId)] = 1;
					break;
				}
			}
		}

		foreach (var _seed in _seeds.docList)
		{
			// Each skill goes to a randomly chosen wave-one monster and is recorded once in
			// skillRewards under its id.
			var _index = UnityEngine.Random.Range(0, tutorialMonsters1.Count - 1);
			tutorialMonsters1[_index].AddReward(_seed);
			quest.questExecuteDocument.appearTableDocument.skillRewards.Add(_seed.i("id", 0), 1);
		}
	}

	public IEnumerator OnPrepare()
	{
		if (common.currentStoryViewer != null)
		{
			common.currentStoryViewer.Terminate();
		}
		foreach (var _panel in quest.unitControllerPanel)
		{
			_panel.UpdateDisplay(false);
		}
		yield break;
	}

	public IEnumerator OnShow()
	{
		var _cursorPosition = Vector2.zero;
		var _touchPanelPosition = Vector2.zero;
		var _touchPanelScale = Vector2.zero;

		yield return StartCoroutine(ShowNavigator(4));

		// ユニット設置
		var _xPositions = new float[]{ -130, -190, -100, -240, -160 };
		var _reachedCount = 0;
		for (var _i = 0; _i < tutorialUnits.Length; _i++)
		{
			// SetPanelVector fills the cursor and touch-area vectors for panel _i before the tap
			// cursor is shown over it.
			SetPanelVector(_i, ref _cursorPosition, ref _touchPanelPosition, ref _touchPanelScale);
			var _params = CreateCursorParams(_cursorPosition, _touchPanelPosition, _touchPanelScale);
			yield return StartCoroutine(common.cursor.Show(_params));
			tutorialUnits[_i] = AddTutorialUnit(_i);
			// Each unit walks to its own x, for example unit 0 to -130, then pauses itself and
			// bumps _reachedCount, which the wait loop below checks against five.
			StartCoroutine(tutorialUnits[_i].MoveUntil(_xPositions[_i], _unit => { _unit.PauseAct(); _reachedCount++; }));
			yield return new WaitForSeconds(0.5f);
		}

		while (_reachedCount < tutorialUnits.Length)
		{
			yield return new WaitForSeconds(0.1f);
		}
		yield return StartCoroutine(ShowNavigator(5));
		PauseAllTutorialUnit();

		for (var _i = 0; _i < 5; _i++)
		{
			// Spawns appear-table entries 0 to 4 half a second apart, advancing currentAppearIndex
			// each time. Units resume after the first spawn.
			tutorialMonsters1.Add(quest.AddMonster(quest.waveAppearTable[_i]));
			quest.currentAppearIndex++;
			yield return new WaitForSeconds(0.5f);
			if (_i == 0)
			{
				ResumeAllTutorialUnit();
			}
		}
		AddTutorialQuestReward();

		// Waits until the quest reaches wave 2, then shifts each unit 70 units right of its stop
		// point while the curtain is closed, for example -130 to -60.
		while (quest.currentWaveId <= 1)
		{
			yield return new WaitForSeconds(0.1f);
		}
		yield return StartCoroutine(quest.swfQuestCurtain.WaitForClose());
		for (var _i = 0; _i < tutorialUnits.Length; _i++)
		{
			var pos = tutorialUnits[_i].baseTr.localPosition;
			pos.x = _xPositions[_i] + 70;
			tutorialUnits[_i].baseTr.localPosition = pos;
		}
		yield return StartCoroutine(quest.swfQuestCurtain.WaitForOpen());
		yield return StartCoroutine(quest.swfWaveStart.WaitForEnd());

		yield return new WaitForSeconds(0.5f);
		PauseAllTutorialUnit();
		yield return StartCoroutine(ShowNavigator(6));
		yield return new WaitForSeconds(0.5f);


		quest.Resume();
		PauseAllTutorialUnit();

		for (var _i = 0; _i < 10; _i++)
		{
			// The second wave spawns appear-table entries 0 to 9 with units paused. Every one is
			// then paused and set to 1 hp.
			var _monster = quest.AddMonster(quest.waveAppearTable[_i]);
			tutorialMonsters2.Add(_monster);
			quest.currentAppearIndex++;
			yield return new WaitForSeconds(0.5f);
		}
		PauseAllTutorialMonster();

		foreach (var _monster in tutorialMonsters2)
		{
			_monster.hp = 1;
		}
		yield return StartCoroutine(ShowNavigator(7));
		var _checkMark = quest.transform.Find("L4/UnitSeedRadioButton/Checkmark").gameObject;
		_checkMark.SetActive(false);

		quest.swipePanel.TogglePanel(false);
		yield return new WaitForSeconds(0.4f);
		// With the "seed_skill_heal_v2" constant on, the first seed panel's monster document gains
		// seed_skill_value2 = 0.08.
		if (SingletonAppMonoBehaviour<Common>.instance.cache.consts.b("seed_skill_heal_v2", false))
		{
			quest.seedControllerPanel[0].monsterDocument.AddField("seed_skill_value2", 0.08f);
		}
			
		yield return StartCoroutine(ShowNavigator(8));
		PauseAllTutorialUnit();
		PauseAllTutorialMonster();

		for (var _i = 0; _i < tutorialUnits.Length; _i++)
		{
			SetPanelVector(_i, ref _cursorPosition, ref _touchPanelPosition, ref _touchPanelScale);
			var _params = CreateCursorParams(_cursorPosition, _touchPanelPosition, _touchPanelScale);
			yield return StartCoroutine(common.cursor.Show(_params));
			// Taps each seed panel 0 to 4 in turn behind the cursor prompt.
			quest.seedControllerPanel[_i].OnClick();
			yield return new WaitForSeconds(0.5f);
		}

		// Polls until the quest reports no remaining monsters.
		while (0 < quest.restMonster.count)
		{
			yield return new WaitForSeconds(0.1f);
		}
		yield return StartCoroutine(ShowNavigator(9));
		quest.Resume();
		PauseAllTutorialUnit();

		common.TouchEnable();
		var _path = "Common/SWF/SWFQuestClear";
		var _swf = (SWFQuestClear)common.CreateSWF(_path, quest);
		_swf.quest = quest;
		// The clear animation's finish handler hides it and sets ClearAnimationFinished, which the
		// loop below waits for.
		_swf.onFinish = () =>
		{
			_swf.gameObject.SetActive(false);
			quest.tutorialState = Quest.TutorialState.ClearAnimationFinished;
		};
		while (quest.tutorialState != Quest.TutorialState.ClearAnimationFinished)
		{
			yield return new WaitForSeconds(0.1f);
		}
		yield return StartCoroutine(ShowNavigator(10));
		PauseAllTutorialUnit();
		// Marks the tutorial ended before notifying the quest's listeners.
		quest.tutorialState = Quest.TutorialState.End;
		quest.ExecCallback("OnTutorialQuestFinished", null);
	}
}
