// SpriteStudio 5 player stand-in: the root that plays an animation over its frame range in the player loop; nothing is drawn.
using UnityEngine;
using Library_SpriteStudio;

public class Script_SpriteStudio_PartsRoot : MonoBehaviour
{
	public enum PlayStyle
	{
		NO_CHANGE = -1,
	}

	const int FramePerSecond = 30;
	// With no animation data an animation is this many frames long (0 to 29).
	const int DefaultFrameCount = 30;
	const int DefaultMaterialCount = 16;

	public Script_SpriteStudio_AnimationReferenced SpriteStudioDataReferenced;
	public Material[] TableMaterial;
	public AnimationInformationPlay[] ListInformationPlay;

	public int AnimationNo;
	// 0 plays forever.
	public int PlayTimes;
	public float RateTimeAnimation = 1f;
	public int OffsetFrameStart;
	public int OffsetFrameEnd;
	public bool FlagHideForce;

	public FunctionCallBackPlayEnd FunctionPlayEnd;
	public FunctionCallBackUserData FunctionUserData;

	public int FrameNoNow;
	public int FrameNoStart;

	int frameNoEnd;
	int animationNoPlaying = -1;
	int countPlayed;
	// The play count of the play running: a count given to AnimationPlay holds for that play only.
	int playTimesNow;
	float timeElapsed;
	bool started;
	bool playing;
	bool paused;
	bool ended;

	void Awake()
	{
		if (SpriteStudioDataReferenced == null) {
			SpriteStudioDataReferenced = ScriptableObject.CreateInstance<Script_SpriteStudio_AnimationReferenced>();
		}
		// A root made without its data has no materials (the prefab builder leaves an empty table).
		if (TableMaterial == null || TableMaterial.Length == 0) {
			TableMaterial = new Material[DefaultMaterialCount];
			for (int i = 0; i < TableMaterial.Length; i++) {
				TableMaterial[i] = new Material(Shader.Find("Custom/SpriteStudio5/Mix"));
			}
		}
		if (ListInformationPlay == null) {
			ListInformationPlay = new AnimationInformationPlay[0];
		}
	}

	void Start()
	{
		// The animation set up in AnimationNo plays, unless a caller has already played or stopped it.
		if (!started) {
			AnimationPlay();
		}
	}

	void OnEnable()
	{
		// A finished play starts again when its object is shown again.
		if (ended) {
			AnimationPlay();
		}
	}

	void Update()
	{
		if (started && AnimationNo != animationNoPlaying) {
			AnimationPlay();
		}
		float _frameTime = 1f / FramePerSecond;
		if (playing && !paused) {
			timeElapsed += Time.deltaTime * RateTimeAnimation;
		}
		while (playing && !paused && timeElapsed >= _frameTime) {
			timeElapsed -= _frameTime;
			StepFrame();
		}
	}

	void StepFrame()
	{
		FrameNoNow++;
		if (FrameNoNow <= frameNoEnd) {
			return;
		}
		countPlayed++;
		if (playTimesNow <= 0 || countPlayed < playTimesNow) {
			FrameNoNow = FrameNoStart;
			return;
		}
		FrameNoNow = frameNoEnd;
		playing = false;
		ended = true;
		// The callback may start another play.
		if (FunctionPlayEnd != null && !FunctionPlayEnd(gameObject)) {
			Destroy(gameObject);
		}
	}

	// -1 (and a rate of 0) keeps the current value.
	public void AnimationPlay(int _no = -1, int _playTimes = -1, int _frameInitial = -1, float _rateTime = 0f, PlayStyle _style = PlayStyle.NO_CHANGE)
	{
		if (_no >= 0) {
			AnimationNo = _no;
		}
		playTimesNow = _playTimes >= 0 ? _playTimes : PlayTimes;
		if (_rateTime != 0f) {
			RateTimeAnimation = _rateTime;
		}
		var _information = Information(AnimationNo);
		FrameNoStart = _information.FrameStart + OffsetFrameStart;
		frameNoEnd = Mathf.Max(FrameNoStart, _information.FrameEnd - OffsetFrameEnd);
		FrameNoNow = Mathf.Min(FrameNoStart + Mathf.Max(0, _frameInitial), frameNoEnd);
		animationNoPlaying = AnimationNo;
		countPlayed = 0;
		timeElapsed = 0f;
		started = true;
		playing = true;
		paused = false;
		ended = false;
	}

	public void AnimationStop()
	{
		started = true;
		playing = false;
	}

	public void AnimationPause(bool _flagSwitch)
	{
		paused = _flagSwitch;
	}

	// Every name has an animation here: a name not asked for before gets the next index.
	public int AnimationGetIndexNo(string _name)
	{
		for (int i = 0; i < ListInformationPlay.Length; i++) {
			if (ListInformationPlay[i].Name == _name) {
				return i;
			}
		}
		int _index = ListInformationPlay.Length;
		Information(_index).Name = _name;
		return _index;
	}

	AnimationInformationPlay Information(int _no)
	{
		_no = Mathf.Max(0, _no);
		if (_no >= ListInformationPlay.Length) {
			var _list = new AnimationInformationPlay[_no + 1];
			ListInformationPlay.CopyTo(_list, 0);
			for (int i = ListInformationPlay.Length; i < _list.Length; i++) {
				_list[i] = new AnimationInformationPlay { FrameStart = 0, FrameEnd = DefaultFrameCount - 1 };
			}
			ListInformationPlay = _list;
		}
		return ListInformationPlay[_no];
	}
}
