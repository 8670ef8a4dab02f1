using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one story line by line: background, actresses (Actress, Navi, ScoutActress) and the
/// text, typed out a character at a time. A tap on the viewer shows the whole line or goes on to
/// the next one; the prev button steps back a line, the skip and close buttons run to the end.
///
/// Story shape (StoryReadDocument.storyDocument): {"id", "title", "bgm_name", "lines":[line..]},
/// line: {"speaker", "text", "background", "bgm_name", "se_name", "command", "actresses":[..]}.
/// An actress is an ActressDocument with "id" (bundle storyactress/storyactress&lt;id&gt;),
/// "type" (navi, actress, scout), "position" (left, center, right), "key", "display_name",
/// "expression", "emotion", "active", "appearance", "xy", "face_xy", "emotion_xy". A line that
/// lists actresses hides the positions it leaves out; a line without the key keeps the stage.
/// "&lt;name&gt;" in a text is the player's name; the command "input_name" opens HUD0/InputName
/// once the line is shown and goes on when the name has been entered.
/// </summary>
public class StoryViewer : AppMonoBehaviour
{
    const float TEXT_INTERVAL_SEC = 0.03f;
    const string NAME_PLACEHOLDER = "<name>";
    const string COMMAND_INPUT_NAME = "input_name";
    const string INPUT_NAME_PREFAB = "Story/InputName";
    const string ACTRESS_BUNDLE_PREFIX = "storyactress/storyactress";
    const string BACKGROUND_BUNDLE_PREFIX = "storybackground/storybackground";

    public Common common;
    public StoryReadDocument storyReadDocument;

    /// <summary>Plays over the current screen: no background is drawn.</summary>
    public bool asOverlay = false;
    /// <summary>Shows the skip and prev buttons.</summary>
    public bool asSkipPrevButton = false;
    /// <summary>Read by ActressBase.OnDestroy: while false the actresses keep their materials.</summary>
    public bool isDestoryChildActress = true;

    public GameObject closeButtonGo;
    public GameObject skipButtonGo;
    public GameObject prevButtonGo;
    public GameObject nextIconGo;
    public UILabel textLabel;
    public UITexture backgroundTexture;
    public Transform actressBaseTr;

    private bool _hasBeenDestroyed;
    public bool hasBeenDestroyed {
        get {
            return _hasBeenDestroyed;
        }
    }

    private bool initialized;
    private bool isPrepared;
    private bool isPlaying;
    private bool isEnd;
    private bool isSkip;
    private bool isBack;
    private bool isTerminated;
    private bool tapped;
    private bool terminateOnEnd;
    private string onceShowKey = string.Empty;

    private List<Document> lines = new List<Document>();
    private int lineIndex;
    private HashSet<int> commandsDone = new HashSet<int>();
    private string lastSpeaker = string.Empty;
    private Dictionary<ActressBase.Position, ActressBase> actresses = new Dictionary<ActressBase.Position, ActressBase>();

    private string currentText = string.Empty;
    private int currentTextLength;
    private int shownTextLength;

    protected override void OnDestroy()
    {
        _hasBeenDestroyed = true;
        isTerminated = true;
        base.OnDestroy();
    }

    #region state
    public bool IsSkip()
    {
        return isSkip;
    }

    public bool IsBack()
    {
        return isBack;
    }

    public bool IsEnd()
    {
        return isEnd;
    }

    public bool IsTerminated()
    {
        return isTerminated || hasBeenDestroyed;
    }

    public string PlayerName()
    {
        string _name = UserInfo.Instance.NickName;
        return _name == null ? string.Empty : _name;
    }
    #endregion

    #region prepare
    public void SetAsOverlay()
    {
        asOverlay = true;
    }

    public void Prepare(StoryReadDocument _storyReadDocument)
    {
        InitViewer();
        storyReadDocument = _storyReadDocument;
        StartCoroutine(PrepareCore());
    }

    /// <summary>
    /// Prepares from a part or popup option: the story inline under "story", or loaded by
    /// "story_id" (from Resources/Config when "local" is true). A story prepared this way ends the
    /// viewer when it ends. Played automatically (not _manual), the option's once_show_key is
    /// recorded at the end so the story is not played again.
    /// </summary>
    public IEnumerator PrepareByOption(Document _option, bool _manual)
    {
        InitViewer();
        terminateOnEnd = true;
        if (!_manual)
        {
            onceShowKey = _option.s("once_show_key", string.Empty);
        }

        StoryReadDocument _storyReadDocument = new StoryReadDocument();
        if (_option.has("story"))
        {
            _storyReadDocument.Parse(_option.json);
        }
        else if (_option.s("story_id", string.Empty) != string.Empty)
        {
            Document.DataLocation _location = _option.b("local", false) ? Document.DataLocation.Local : Document.DataLocation.Server;
            _storyReadDocument.Load(new PageMessage("id=" + _option.s("story_id")), _location, true);
        }
        else
        {
            // Nothing to play: an empty story ends as soon as it is shown.
            _storyReadDocument.Parse(null);
        }

        while (!_storyReadDocument.IsPrepared())
        {
            if (IsTerminated())
            {
                yield break;
            }
            yield return null;
        }
        storyReadDocument = _storyReadDocument;
        yield return StartCoroutine(PrepareCore());
    }

    public IEnumerator WaitForPrepared()
    {
        while (!isPrepared && !IsTerminated())
        {
            yield return null;
        }
    }

    private void InitViewer()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        // A fixed name, so the viewer can be found and tapped by path.
        gameObject.name = "StoryViewer";
        SetButtonMessage(closeButtonGo, gameObject, "OnCloseButtonClick");
        SetButtonMessage(skipButtonGo, gameObject, "OnSkipButtonClick");
        SetButtonMessage(prevButtonGo, gameObject, "OnPrevButtonClick");
        if (nextIconGo != null)
        {
            nextIconGo.SetActive(false);
        }
        if (textLabel != null)
        {
            textLabel.text = string.Empty;
        }
    }

    private static void SetButtonMessage(GameObject _buttonGo, GameObject _target, string _functionName)
    {
        if (_buttonGo == null)
        {
            return;
        }
        UIButtonMessage _message = _buttonGo.GetComponent<UIButtonMessage>();
        if (_message == null)
        {
            _message = _buttonGo.AddComponent<UIButtonMessage>();
        }
        _message.target = _target;
        _message.functionName = _functionName;
    }

    /// <summary>
    /// Loads every bundle the lines name (actress pictures and backgrounds) before the story is
    /// ready. A bundle that fails leaves the blank texture in its place.
    /// </summary>
    private IEnumerator PrepareCore()
    {
        isPrepared = false;
        lines = storyReadDocument == null ? new List<Document>() : storyReadDocument.storyDocument.docs("lines");

        List<string> _bundleNames = new List<string>();
        foreach (Document _line in lines)
        {
            string _background = _line.s("background", string.Empty);
            if (_background != string.Empty && !_bundleNames.Contains(_background))
            {
                _bundleNames.Add(_background);
            }
            foreach (Document _actress in _line.docs("actresses"))
            {
                string _name = ACTRESS_BUNDLE_PREFIX + _actress.s("id");
                if (!_bundleNames.Contains(_name))
                {
                    _bundleNames.Add(_name);
                }
            }
        }

        AssetResources _assets = SingletonAppMonoBehaviour<AssetResources>.instance;
        foreach (string _name in _bundleNames)
        {
            _assets.LoadAssetBundleByName(_name);
        }
        foreach (string _name in _bundleNames)
        {
            while (!_assets.IsRequestDone(_name))
            {
                yield return null;
            }
        }
        isPrepared = true;
    }
    #endregion

    #region play
    public void ShowByManual()
    {
        if (isPlaying || IsTerminated())
        {
            return;
        }
        InitViewer();
        isPlaying = true;
        gameObject.SetActive(true);
        if (skipButtonGo != null)
        {
            skipButtonGo.SetActive(asSkipPrevButton);
        }
        if (prevButtonGo != null)
        {
            prevButtonGo.SetActive(asSkipPrevButton);
        }
        if (backgroundTexture != null)
        {
            backgroundTexture.gameObject.SetActive(!asOverlay);
        }
        StartCoroutine(Play());
    }

    private IEnumerator Play()
    {
        while (!isPrepared)
        {
            yield return null;
        }

        string _bgm = storyReadDocument.storyDocument.s("bgm_name", string.Empty);
        if (_bgm != string.Empty)
        {
            common.audioManager.PlayBGM(_bgm);
        }

        lineIndex = 0;
        while (lineIndex < lines.Count)
        {
            if (isSkip)
            {
                yield return StartCoroutine(SkipToEnd());
                break;
            }

            bool _instant = isBack;
            ShowLine(lineIndex, _instant);
            isBack = false;
            tapped = false;

            yield return StartCoroutine(TypeText(_instant));

            if (lines[lineIndex].s("command", string.Empty) != string.Empty && !commandsDone.Contains(lineIndex))
            {
                yield return StartCoroutine(RunCommand(lineIndex));
                // The command ends the line; the next one follows without a tap.
                tapped = false;
                if (!isSkip && !isBack)
                {
                    lineIndex++;
                    continue;
                }
            }

            if (nextIconGo != null)
            {
                nextIconGo.SetActive(true);
            }
            while (!tapped && !isSkip && !isBack)
            {
                yield return null;
            }
            if (nextIconGo != null)
            {
                nextIconGo.SetActive(false);
            }

            if (isSkip)
            {
                continue;
            }
            if (isBack)
            {
                lineIndex = Mathf.Max(0, lineIndex - 1);
                continue;
            }
            tapped = false;
            lineIndex++;
        }

        End();
    }

    /// <summary>
    /// Runs straight to the end. Commands still to come (the name input) are not skipped: their
    /// line is shown and the command run.
    /// </summary>
    private IEnumerator SkipToEnd()
    {
        for (int i = lineIndex; i < lines.Count; i++)
        {
            if (lines[i].s("command", string.Empty) == string.Empty || commandsDone.Contains(i))
            {
                continue;
            }
            lineIndex = i;
            ShowLine(i, true);
            yield return StartCoroutine(TypeText(true));
            yield return StartCoroutine(RunCommand(i));
        }
    }

    private void End()
    {
        isPlaying = false;
        isEnd = true;
        if (onceShowKey != string.Empty)
        {
            PlayerPrefs.SetInt(onceShowKey, 1);
            PlayerPrefs.Save();
        }
        if (terminateOnEnd)
        {
            Terminate();
        }
    }

    public IEnumerator WaitForEnd()
    {
        while (!isEnd && !IsTerminated())
        {
            yield return null;
        }
    }

    public IEnumerator WaitAndTerminate()
    {
        while (!isEnd && !IsTerminated())
        {
            yield return null;
        }
        Terminate();
    }

    public void Terminate()
    {
        if (IsTerminated())
        {
            return;
        }
        isTerminated = true;
        isEnd = true;
        isPlaying = false;
        StopAllCoroutines();
        Destroy(gameObject);
    }
    #endregion

    #region input
    /// <summary>A tap anywhere on the viewer.</summary>
    void OnClick()
    {
        if (isPlaying)
        {
            tapped = true;
        }
    }

    void OnSkipButtonClick()
    {
        if (isPlaying)
        {
            isSkip = true;
        }
    }

    void OnCloseButtonClick()
    {
        OnSkipButtonClick();
    }

    void OnPrevButtonClick()
    {
        if (isPlaying && !isSkip)
        {
            isBack = true;
        }
    }
    #endregion

    #region line
    private void ShowLine(int _index, bool _instant)
    {
        Document _line = lines[_index];

        ShowBackground(_index);

        string _bgm = _line.s("bgm_name", string.Empty);
        if (_bgm != string.Empty)
        {
            common.audioManager.PlayBGM(_bgm);
        }
        string _se = _line.s("se_name", string.Empty);
        if (_se != string.Empty && !_instant)
        {
            common.audioManager.PlaySE(_se);
        }

        // Only a speaker who starts talking on this line makes the actress jump.
        string _speaker = _line.s("speaker", string.Empty);
        string _startSpeaker = (_speaker != lastSpeaker && !_instant) ? _speaker : string.Empty;
        lastSpeaker = _speaker;

        if (_line.has("actresses"))
        {
            ShowActresses(_line.docs("actresses"), _startSpeaker, _instant);
        }

        currentText = _line.s("text", string.Empty).Replace(NAME_PLACEHOLDER, PlayerName());
        currentTextLength = NGUITools.StripSymbols(currentText).Length;
        shownTextLength = 0;
        UpdateTextLabel();
    }

    /// <summary>The last background named at or before the line stays on screen.</summary>
    private void ShowBackground(int _index)
    {
        if (backgroundTexture == null || asOverlay)
        {
            return;
        }
        for (int i = _index; 0 <= i; i--)
        {
            string _background = lines[i].s("background", string.Empty);
            if (_background != string.Empty)
            {
                // e.g. "storybackground/storybackground1_1" holds the texture "1_1".
                string _content = _background.Replace(BACKGROUND_BUNDLE_PREFIX, string.Empty);
                backgroundTexture.mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>(_background, _content);
                return;
            }
        }
    }

    private void ShowActresses(List<Document> _actressDocuments, string _startSpeaker, bool _instant)
    {
        List<ActressBase.Position> _onStage = new List<ActressBase.Position>();
        foreach (Document _document in _actressDocuments)
        {
            ActressDocument _actressDocument = new ActressDocument();
            _actressDocument.Parse(_document.json.Copy());
            if (_instant)
            {
                // Shown in place at once, without sliding in or out.
                _actressDocument.AddField("appearance", string.Empty);
            }

            ActressBase.Position _position = ParsePosition(_actressDocument.s("position", "center"));
            ActressBase.Type _type = ParseType(_actressDocument.s("type", "actress"));
            ActressBase _actress = GetActress(_position, _type);
            if (_actress == null)
            {
                continue;
            }
            _onStage.Add(_position);

            string _id = _actressDocument.s("id");
            Texture _texture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>(ACTRESS_BUNDLE_PREFIX + _id, _id);
            _actress.SetXY(_actressDocument);
            _actress.Show(_actressDocument, _texture, _startSpeaker, _type);
        }

        foreach (KeyValuePair<ActressBase.Position, ActressBase> _pair in actresses)
        {
            if (!_onStage.Contains(_pair.Key))
            {
                _pair.Value.Hide();
            }
        }
    }

    /// <summary>
    /// The actress at the position, made anew when there is none yet or it is of another type.
    /// </summary>
    private ActressBase GetActress(ActressBase.Position _position, ActressBase.Type _type)
    {
        ActressBase _actress;
        if (actresses.TryGetValue(_position, out _actress))
        {
            if (_actress != null && _actress.type == _type)
            {
                return _actress;
            }
            if (_actress != null)
            {
                Destroy(_actress.gameObject);
            }
            actresses.Remove(_position);
        }

        string _path;
        switch (_type)
        {
        case ActressBase.Type.Navi:
            _path = "Story/Actress/NaviActressPanel";
            break;
        case ActressBase.Type.ScoutActress:
            _path = "Story/Actress/ScoutActress";
            break;
        default:
            _path = "Story/Actress/Actress";
            break;
        }
        GameObject _prefab = (GameObject)Resources.Load(_path);
        if (_prefab == null)
        {
            return null;
        }
        GameObject _go = (GameObject)common.InstantiateByRatio(_prefab);
        _go.transform.parent = actressBaseTr != null ? actressBaseTr : transform;

        switch (_type)
        {
        case ActressBase.Type.Navi:
            _actress = _go.GetComponent<Navi>();
            break;
        case ActressBase.Type.ScoutActress:
            _actress = _go.GetComponent<ScoutActress>();
            break;
        default:
            _actress = _go.GetComponent<Actress>();
            break;
        }
        _actress.storyViewer = this;
        _actress.type = _type;
        _actress.SetPosition(_position);
        actresses[_position] = _actress;
        return _actress;
    }

    private static ActressBase.Position ParsePosition(string _position)
    {
        switch (_position.ToLower())
        {
        case "left":
            return ActressBase.Position.Left;
        case "right":
            return ActressBase.Position.Right;
        default:
            return ActressBase.Position.Center;
        }
    }

    private static ActressBase.Type ParseType(string _type)
    {
        switch (_type.ToLower())
        {
        case "navi":
            return ActressBase.Type.Navi;
        case "scout":
        case "scout_actress":
        case "scoutactress":
            return ActressBase.Type.ScoutActress;
        default:
            return ActressBase.Type.Actress;
        }
    }
    #endregion

    #region text
    /// <summary>
    /// Types the line out one character per TEXT_INTERVAL_SEC of real time. A tap, skip or back
    /// (or the fast message setting) shows it whole at once.
    /// </summary>
    private IEnumerator TypeText(bool _instant)
    {
        if (_instant || UserInfo.Instance.MessageFast)
        {
            shownTextLength = currentTextLength;
            UpdateTextLabel();
            yield break;
        }

        float _startAt = Time.realtimeSinceStartup;
        while (shownTextLength < currentTextLength)
        {
            if (tapped || isSkip || isBack)
            {
                tapped = false;
                shownTextLength = currentTextLength;
                break;
            }
            shownTextLength = Mathf.Min(currentTextLength, (int)((Time.realtimeSinceStartup - _startAt) / TEXT_INTERVAL_SEC));
            UpdateTextLabel();
            yield return null;
        }
        UpdateTextLabel();
    }

    private void UpdateTextLabel()
    {
        if (textLabel == null)
        {
            return;
        }
        if (currentTextLength <= shownTextLength)
        {
            textLabel.text = currentText;
        }
        else if (shownTextLength <= 0)
        {
            textLabel.text = string.Empty;
        }
        else
        {
            // TextByLength(text, n) gives n-1 visible characters, markup in brackets kept whole.
            textLabel.text = common.TextByLength(currentText, shownTextLength + 1);
        }
    }
    #endregion

    #region command
    private IEnumerator RunCommand(int _index)
    {
        commandsDone.Add(_index);
        switch (lines[_index].s("command", string.Empty))
        {
        case COMMAND_INPUT_NAME:
            yield return StartCoroutine(InputPlayerName());
            break;
        }
    }

    /// <summary>
    /// Opens the name window as HUD0/InputName and waits until it closes itself
    /// (InputName.InputNameFinish saves the name and destroys the window).
    /// </summary>
    private IEnumerator InputPlayerName()
    {
        GameObject _prefab = (GameObject)Resources.Load(INPUT_NAME_PREFAB);
        if (_prefab == null)
        {
            yield break;
        }
        GameObject _inputGo = (GameObject)common.InstantiateByRatio(_prefab);
        _inputGo.name = "InputName";
        _inputGo.transform.parent = common.transform.Find("HUD0");
        _inputGo.transform.localPosition = Vector3.zero;

        // The confirm button sends InputNameFinish to the window.
        Transform _buttonTr = _inputGo.transform.Find("InputNameSelectImageButton");
        if (_buttonTr != null)
        {
            SetButtonMessage(_buttonTr.gameObject, _inputGo, "InputNameFinish");
        }

        while (_inputGo != null)
        {
            yield return null;
        }
    }
    #endregion
}
