using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ページ部品共通の処理。サーバのページ設定（option）に従ってラベル、スプライト、テクスチャ、ボタンを設定する。
/// Extension methods on IPageComponent. Several callers use them statically with a null component,
/// so nothing here may touch the component itself.
///
/// Option keys (a Document from the page config):
///   text / sprite / asset_name   the value to show
///   key, format                  with a data Document, the value is data[key]; format wraps it ("Lv.{0}")
///   x, y, z                      local position (missing axes keep their current value)
///   scaleX, scaleY               local scale (labels: font size)
///   width, height                widget size (NGUI widgets are sized by their scale)
///   rgba                         colour as "r,g,b,a" (0..1), effect_rgba for the label outline
///   depth, pivot, line_width     widget depth, UIWidget.Pivot name, label line width
/// </summary>
public static class IPageComponentExtentions
{
    private const string PUSHED_SUFFIX = "_pushed";
    private const string DEFAULT_SHADER = "Unlit/Transparent Colored";

    #region ページ遷移

    /// <summary>
    /// Builds a page message from the option and shows it. The option's "page_message" is either a
    /// string ("name=UserUnitDetail&base=...&id={id}") or a Document of key/values; "{key}" is
    /// replaced by the document's value for that key. A message with useAdditionalOption passes the
    /// document on to the page as its additionalOption. An optional "se" is played. An option
    /// that is itself a string is taken as the page message. Nothing happens without a message.
    /// </summary>
    public static void CreateMessageAndShowPage(this IPageComponent _component, Document _option, Common _common, Document _document, IPageComponent _sender)
    {
        if (_option == null || _option.json == null)
        {
            return;
        }
        if (_common == null)
        {
            _common = SingletonAppMonoBehaviour<Common>.instance;
        }

        string _message = string.Empty;
        if (_option.json.type == JSONObject.Type.STRING)
        {
            _message = _option.json.str;
        }
        else if (_option.has("page_message"))
        {
            if (_option.j("page_message").type == JSONObject.Type.OBJECT)
            {
                // key/value形式 → "k=v&k=v"（値は入れ子のページメッセージでも崩れないようにエスケープ）
                List<string> _pairs = new List<string>();
                foreach (KeyValuePair<string, string> _kvp in _option.doc("page_message").docHash())
                {
                    _pairs.Add(_kvp.Key + "=" + WWW.EscapeURL(FillPlaceholders(_kvp.Value, _document, false)));
                }
                _message = string.Join("&", _pairs.ToArray());
            }
            else
            {
                _message = _option.s("page_message");
            }
        }

        _message = FillPlaceholders(_message, _document, true);
        if (string.IsNullOrEmpty(_message))
        {
            return;
        }

        if (_option.has("se"))
        {
            _common.audioManager.PlaySE(_option.s("se"));
        }

        PageMessage _pageMessage = new PageMessage(_message);
        Document _additionalOption = null;
        if (_pageMessage.data.ContainsKey("useAdditionalOption"))
        {
            _additionalOption = _document;
        }
        _common.ShowPage(_pageMessage, _additionalOption);
    }

    /// <summary>
    /// "{key}" → document.s(key). Keys missing from the document become empty.
    /// </summary>
    private static string FillPlaceholders(string _message, Document _document, bool _escape)
    {
        if (string.IsNullOrEmpty(_message) || _document == null || _message.IndexOf('{') == -1)
        {
            return _message;
        }
        System.Text.StringBuilder _sb = new System.Text.StringBuilder();
        int _pos = 0;
        while (_pos < _message.Length)
        {
            int _open = _message.IndexOf('{', _pos);
            int _close = _open == -1 ? -1 : _message.IndexOf('}', _open + 1);
            if (_close == -1)
            {
                _sb.Append(_message.Substring(_pos));
                break;
            }
            _sb.Append(_message.Substring(_pos, _open - _pos));
            string _value = _document.s(_message.Substring(_open + 1, _close - _open - 1), string.Empty);
            _sb.Append(_escape ? WWW.EscapeURL(_value) : _value);
            _pos = _close + 1;
        }
        return _sb.ToString();
    }

    #endregion

    #region ラベル・スプライト

    public static void SetLabel(this IPageComponent _component, string _text, UILabel _label)
    {
        if (_label == null)
        {
            return;
        }
        _label.text = _text ?? string.Empty;
    }

    /// <summary>
    /// Style and place the label from the option, then set its text ("text", or data[key]).
    /// </summary>
    public static void SetLabel(this IPageComponent _component, Document _option, UILabel _label, Document _data)
    {
        if (_label == null || _option == null)
        {
            return;
        }
        SetLabelOption(_component, _option, _label);
        _label.text = OptionValue(_option, "text", _data);
    }

    /// <summary>
    /// Applies what the option names (text, colour, outline, pivot, depth, line width, position,
    /// scale) and leaves everything else as it is.
    /// </summary>
    public static void SetLabelOption(this IPageComponent _component, Document _option, UILabel _label)
    {
        if (_label == null || _option == null)
        {
            return;
        }
        if (_option.has("text"))
        {
            _label.text = _option.s("text");
        }
        if (_option.has("effect_rgba"))
        {
            _label.effectColor = ParseColor(_option.s("effect_rgba"), _label.effectColor);
        }
        if (_option.has("line_width"))
        {
            _label.lineWidth = _option.i("line_width");
        }
        ApplyWidgetOption(_option, _label);
    }

    public static void SetSprite(this IPageComponent _component, string _spriteName, UISprite _sprite)
    {
        if (_sprite == null)
        {
            return;
        }
        _sprite.spriteName = _spriteName;
    }

    /// <summary>
    /// Style and place the sprite from the option, then set its name ("sprite", or data[key]).
    /// </summary>
    public static void SetSprite(this IPageComponent _component, Document _option, UISprite _sprite, Document _data)
    {
        if (_sprite == null || _option == null)
        {
            return;
        }
        SetSpriteOption(_component, _option, _sprite);
        _sprite.spriteName = OptionValue(_option, "sprite", _data);
    }

    public static void SetSpriteOption(this IPageComponent _component, Document _option, UISprite _sprite)
    {
        if (_sprite == null || _option == null)
        {
            return;
        }
        if (_option.has("sprite"))
        {
            _sprite.spriteName = _option.s("sprite");
        }
        if (_option.has("fill_amount"))
        {
            _sprite.fillAmount = _option.f("fill_amount");
        }
        ApplyWidgetOption(_option, _sprite);
    }

    /// <summary>
    /// 押下中のスプライト名。"9s_btnDefault-basic" → "9s_btnDefault-basic_pushed"; the older
    /// "9s_btnLarge_basic" form has its pushed sprite as "9s_btnLarge-basic_pushed".
    /// </summary>
    public static string PushedSpriteName(this IPageComponent _component, string _spriteName)
    {
        if (string.IsNullOrEmpty(_spriteName) || _spriteName.EndsWith(PUSHED_SUFFIX))
        {
            return _spriteName;
        }
        string _name = _spriteName;
        if (_name.StartsWith("9s_") && _name.IndexOf('-') == -1)
        {
            int _last = _name.LastIndexOf('_');
            if (_last > 2)
            {
                _name = _name.Substring(0, _last) + "-" + _name.Substring(_last + 1);
            }
        }
        return _name + PUSHED_SUFFIX;
    }

    #endregion

    #region ボタン

    /// <summary>
    /// Builds a config button the way BasicButton does: one sprite for normal, hover and pressed,
    /// "spriteDisabled" when disabled, the label's "text", the collider, and the option handed to
    /// its CommonImageButton so that a click runs the option's "OnClick".
    /// </summary>
    public static void SetImageButton(this IPageComponent _component, Document _option, UIImageButton _button, Document _data)
    {
        if (_button == null || _option == null)
        {
            return;
        }
        ApplyTransform(_option, _button.transform, false);

        string _sprite = OptionValue(_option, "sprite", _data);
        _button.normalSprite = _sprite;
        _button.hoverSprite = _sprite;
        _button.pressedSprite = _sprite;
        _button.disabledSprite = _option.s("spriteDisabled", _sprite);

        CommonImageButton _commonButton = _button.GetComponent<CommonImageButton>();
        UISprite _background = _commonButton != null && _commonButton.background != null ? _commonButton.background : _button.target;
        SetSprite(_component, _sprite, _background);
        if (_option.has("background"))
        {
            SetSpriteOption(_component, _option.doc("background"), _background);
        }

        if (_commonButton != null)
        {
            _commonButton.option = _option;
            if (_commonButton.label != null)
            {
                SetLabel(_component, _option.s("text"), _commonButton.label);
                if (_option.has("label"))
                {
                    SetLabelOption(_component, _option.doc("label"), _commonButton.label);
                }
            }
        }

        SetButtonCollider(_component, _option, _button);

        if (_option.has("enabled"))
        {
            _button.isEnabled = _option.b("enabled", true);
        }
    }

    /// <summary>
    /// Sizes the button's BoxCollider: from the option's "collider" {x, y, width, height}, else to
    /// the button sprite (NGUI sprites are sized by their scale).
    /// </summary>
    public static void SetButtonCollider(this IPageComponent _component, Document _option, UIImageButton _button)
    {
        if (_button == null)
        {
            return;
        }
        BoxCollider _collider = _button.GetComponent<BoxCollider>();
        if (_collider == null)
        {
            return;
        }
        Document _colliderOption = _option != null ? _option.doc("collider") : new Document();
        if (_colliderOption.has("width") || _colliderOption.has("height"))
        {
            Vector3 _center = _collider.center;
            Vector3 _size = _collider.size;
            _collider.center = new Vector3(_colliderOption.f("x", _center.x), _colliderOption.f("y", _center.y), _center.z);
            _collider.size = new Vector3(_colliderOption.f("width", _size.x), _colliderOption.f("height", _size.y), _size.z);
        }
        else if (_button.target != null)
        {
            Transform _targetTr = _button.target.transform;
            _collider.center = new Vector3(_targetTr.localPosition.x, _targetTr.localPosition.y, _collider.center.z);
            _collider.size = new Vector3(_targetTr.localScale.x, _targetTr.localScale.y, _collider.size.z);
        }
    }

    #endregion

    #region 位置・大きさ

    /// <summary>
    /// ページ（リスト）固有パーツの配置: puts the part under the parent at x, y, z (default 0) with
    /// scaleX, scaleY (default 1).
    /// </summary>
    public static void UpdatePartsTransform(this IPageComponent _component, Document _option, Transform _parentTr, Transform _tr)
    {
        if (_tr == null)
        {
            return;
        }
        if (_parentTr != null)
        {
            _tr.parent = _parentTr;
        }
        if (_option == null)
        {
            _option = new Document();
        }
        _tr.localPosition = new Vector3(_option.f("x", 0f), _option.f("y", 0f), _option.f("z", 0f));
        _tr.localScale = new Vector3(_option.f("scaleX", 1f), _option.f("scaleY", 1f), 1f);
    }

    /// <summary>
    /// x, y and size (width, height) of a widget or collider; the z depth is left to the caller. A
    /// BoxCollider gets the size itself, any other component its transform's scale.
    /// </summary>
    public static void UpdateWidgetTransform<T>(this IPageComponent _component, Document _option, T _widget) where T : Component
    {
        if (_widget == null || _option == null)
        {
            return;
        }
        Transform _tr = _widget.transform;
        Vector3 _pos = _tr.localPosition;
        _tr.localPosition = new Vector3(_option.f("x", _pos.x), _option.f("y", _pos.y), _pos.z);

        if (!_option.has("width") && !_option.has("height"))
        {
            return;
        }
        BoxCollider _collider = _widget as BoxCollider;
        if (_collider != null)
        {
            Vector3 _size = _collider.size;
            _collider.size = new Vector3(_option.f("width", _size.x), _option.f("height", _size.y), _size.z);
        }
        else
        {
            Vector3 _scale = _tr.localScale;
            _tr.localScale = new Vector3(_option.f("width", _scale.x), _option.f("height", _scale.y), _scale.z);
        }
    }

    #endregion

    #region テクスチャ（アセットバンドル）

    /// <summary>
    /// Places the texture from the option, then loads the asset it names ("asset_name", or
    /// data[key]) into it.
    /// </summary>
    public static IEnumerator SetTexture(this IPageComponent _component, Document _option, UITexture _texture, Document _data = null)
    {
        if (_texture == null || _option == null)
        {
            yield break;
        }
        ApplyWidgetOption(_option, _texture);
        IEnumerator _load = LoadImage(OptionValue(_option, "asset_name", _data), string.Empty, _texture, null, false);
        while (_load.MoveNext())
        {
            yield return _load.Current;
        }
    }

    /// <summary>
    /// Loads the asset bundle (waiting while it is still loading) and shows its texture; the blank
    /// texture where there is none. The UITexture gets its own material holding the image (callers
    /// change its shader per row). The callback runs once the texture is set.
    /// </summary>
    public static IEnumerator SetTexture(this IPageComponent _component, string _assetName, UITexture _texture, Action _callback = null)
    {
        return LoadImage(_assetName, string.Empty, _texture, _callback, false);
    }

    /// <summary>
    /// Like SetTexture, and a bundle whose content is a material (e.g. a masked unit button) is
    /// given to the texture as its own copy of that material.
    /// </summary>
    public static IEnumerator SetImageAsset(this IPageComponent _component, string _assetName, UITexture _texture, Action _callback = null)
    {
        return LoadImage(_assetName, string.Empty, _texture, _callback, true);
    }

    /// <summary>
    /// The image named _imageName inside the bundle _assetName (e.g. one picture of a gallery).
    /// </summary>
    public static IEnumerator SetImageAsset(this IPageComponent _component, string _assetName, string _imageName, UITexture _texture, Action _callback = null)
    {
        return LoadImage(_assetName, _imageName ?? string.Empty, _texture, _callback, true);
    }

    /// <summary>
    /// A new material with the given shader and the bundle's texture.
    /// </summary>
    public static IEnumerator SetMaterial(this IPageComponent _component, string _assetName, Shader _shader, UITexture _texture, Action _callback = null)
    {
        if (_texture == null)
        {
            yield break;
        }
        IEnumerator _wait = WaitForAsset(_assetName);
        while (_wait.MoveNext())
        {
            yield return _wait.Current;
        }
        if (_texture == null)
        {
            yield break;
        }
        Material _material = new Material(_shader);
        _material.mainTexture = GetTexture(_assetName, string.Empty);
        _texture.material = _material;
        if (_callback != null)
        {
            _callback();
        }
    }

    /// <summary>
    /// 読み込み中の仮画像: the placeholder bundle of that kind (e.g. "unit/unit_large") if it is
    /// already loaded, otherwise the blank texture. Does not wait.
    /// </summary>
    public static void SetLoadingImage(this IPageComponent _component, string _assetName, UITexture _texture)
    {
        if (_texture == null)
        {
            return;
        }
        AssetResources _resources = SingletonAppMonoBehaviour<AssetResources>.instance;
        if (!string.IsNullOrEmpty(_assetName) && _resources != null && _resources.IsLoaded(_assetName))
        {
            _texture.mainTexture = GetTexture(_assetName, string.Empty);
        }
        else
        {
            _texture.mainTexture = SingletonAppMonoBehaviour<Common>.instance.blankTexture;
        }
    }

    private static IEnumerator LoadImage(string _assetName, string _imageName, UITexture _texture, Action _callback, bool _acceptMaterial)
    {
        if (_texture == null)
        {
            yield break;
        }
        if (!string.IsNullOrEmpty(_assetName))
        {
            IEnumerator _wait = WaitForAsset(_assetName);
            while (_wait.MoveNext())
            {
                yield return _wait.Current;
            }
            // 待っている間に破棄されていたら何もしない
            if (_texture == null)
            {
                yield break;
            }
        }

        Material _material = null;
        if (_acceptMaterial && !string.IsNullOrEmpty(_assetName))
        {
            _material = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<UnityEngine.Object>(_assetName, _imageName) as Material;
        }
        if (_material != null)
        {
            _texture.material = new Material(_material);
        }
        else
        {
            // 行ごとにシェーダーを差し替えられるよう、テクスチャ毎に自分のマテリアルを持たせる
            Texture _image = GetTexture(_assetName, _imageName);
            Material _own = _texture.material != null ? new Material(_texture.material) : new Material(Shader.Find(DEFAULT_SHADER));
            _own.mainTexture = _image;
            _texture.material = _own;
            _texture.mainTexture = _image;
        }

        if (_callback != null)
        {
            _callback();
        }
    }

    /// <summary>
    /// Starts the load (a bundle already loaded or loading is reused) and waits while it runs.
    /// </summary>
    private static IEnumerator WaitForAsset(string _assetName)
    {
        if (string.IsNullOrEmpty(_assetName))
        {
            yield break;
        }
        AssetResources _resources = SingletonAppMonoBehaviour<AssetResources>.instance;
        _resources.LoadAssetBundleByName(_assetName);
        if (!_resources.bundleFiles.ContainsKey(_assetName))
        {
            yield return null;
        }
        while (_resources.IsLoading(_assetName))
        {
            yield return null;
        }
    }

    private static Texture GetTexture(string _assetName, string _imageName)
    {
        Texture _texture = null;
        if (!string.IsNullOrEmpty(_assetName))
        {
            _texture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<UnityEngine.Object>(_assetName, _imageName) as Texture;
        }
        if (_texture == null)
        {
            _texture = SingletonAppMonoBehaviour<Common>.instance.blankTexture;
        }
        return _texture;
    }

    #endregion

    #region SpriteStudio

    /// <summary>
    /// Places the holder, loads the bundle ("asset_name", or data[key]) and the SpriteStudio
    /// shader, puts the animation root "ss_name" under the holder and plays "anim"
    /// ("play_times", 0 = loop).
    /// </summary>
    public static IEnumerator SetSsAnimation(this IPageComponent _component, Document _option, GameObject _go, Document _data)
    {
        if (_go == null || _option == null)
        {
            yield break;
        }
        ApplyTransform(_option, _go.transform, true);

        string _assetName = OptionValue(_option, "asset_name", _data);
        if (string.IsNullOrEmpty(_assetName))
        {
            yield break;
        }
        IEnumerator _wait = WaitForAsset("common/ssshader");
        while (_wait.MoveNext())
        {
            yield return _wait.Current;
        }
        _wait = WaitForAsset(_assetName);
        while (_wait.MoveNext())
        {
            yield return _wait.Current;
        }
        if (_go == null)
        {
            yield break;
        }

        GameObject _prefab = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<UnityEngine.Object>(_assetName, _option.s("ss_name")) as GameObject;
        if (_prefab == null)
        {
            yield break;
        }
        SSHelper _helper = SSHelper.InitAssetBundle(_prefab, _go.transform);
        _helper.assetKey = _assetName;
        if (_option.has("anim"))
        {
            _helper.ChangeAnimation(_option.s("anim"));
        }
        _helper.Root.PlayTimes = _option.i("play_times", 0);
        _helper.Root.AnimationPlay();
    }

    #endregion

    #region 共通

    /// <summary>
    /// option[_name], or data[option.key] when there is a data Document, wrapped by option.format.
    /// </summary>
    private static string OptionValue(Document _option, string _name, Document _data)
    {
        string _value = _option.s(_name);
        if (_data != null && _option.has("key"))
        {
            _value = _data.s(_option.s("key"));
        }
        if (_option.has("format"))
        {
            _value = string.Format(_option.s("format"), _value);
        }
        return _value;
    }

    private static void ApplyWidgetOption(Document _option, UIWidget _widget)
    {
        if (_option.has("rgba"))
        {
            _widget.color = ParseColor(_option.s("rgba"), _widget.color);
        }
        if (_option.has("depth"))
        {
            _widget.depth = _option.i("depth");
        }
        if (_option.has("pivot"))
        {
            try
            {
                _widget.pivot = (UIWidget.Pivot)Enum.Parse(typeof(UIWidget.Pivot), _option.s("pivot"), true);
            }
            catch (ArgumentException)
            {
                Debug.Log("Unknown pivot : " + _option.s("pivot"));
            }
        }
        ApplyTransform(_option, _widget.transform, true);
    }

    /// <summary>
    /// Only the axes the option names change: x, y, z; scaleX/scaleY or width/height.
    /// </summary>
    private static void ApplyTransform(Document _option, Transform _tr, bool _withScale)
    {
        if (_option.has("x") || _option.has("y") || _option.has("z"))
        {
            Vector3 _pos = _tr.localPosition;
            _tr.localPosition = new Vector3(_option.f("x", _pos.x), _option.f("y", _pos.y), _option.f("z", _pos.z));
        }
        if (!_withScale)
        {
            return;
        }
        if (_option.has("scaleX") || _option.has("scaleY") || _option.has("width") || _option.has("height"))
        {
            Vector3 _scale = _tr.localScale;
            float _x = _option.f("scaleX", _option.f("width", _scale.x));
            float _y = _option.f("scaleY", _option.f("height", _scale.y));
            _tr.localScale = new Vector3(_x, _y, _scale.z);
        }
    }

    /// <summary>
    /// "r,g,b,a" (0..1; alpha optional) as SelectModalRow reads it.
    /// </summary>
    private static Color ParseColor(string _rgba, Color _default)
    {
        string[] _parts = _rgba.Split(',');
        if (_parts.Length < 3)
        {
            return _default;
        }
        float _a = _parts.Length > 3 ? float.Parse(_parts[3], System.Globalization.CultureInfo.InvariantCulture) : 1f;
        return new Color(
            float.Parse(_parts[0], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(_parts[1], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(_parts[2], System.Globalization.CultureInfo.InvariantCulture),
            _a);
    }

    #endregion
}
