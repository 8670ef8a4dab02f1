/*
 * A modal that buys a temporary equipment level with either coin or gacha points. Init must store
 * the level document before Show is called; Show zooms the modal in, moves it to the HUD0 depth,
 * fills the labels and loads the icon from an asset bundle. Execute disables both purchase buttons
 * and opens a yes/no confirmation tied to the update request. On success, the rows of every
 * GuildEquipmentListParts across the open pages are refreshed; on a failure status or a "no"
 * answer, the buttons are enabled again.
 */
using System.Collections;
using UnityEngine;

public class TemporaryEquipmentModal : MonoBehaviour
{
    public GameObject baseGo;
    public GameObject overlay;
    public UILabel titleLabel;
    public UILabel descriptionLabel;
    public UILabel diaCostLabel;
    public UILabel diaPossessionLabel;
    public UILabel goldCostLabel;
    public UILabel goldPossessionLabel;
    public UITexture iconTexture;
    public UIImageButton diaExecuteButton;
    public UIImageButton goldExecuteButton;

    private Document document;

    public void Init(Document _doc)
    {
        document = _doc;
    }

    public void Show()
    {
        SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(baseGo, overlay);

        // X and y are zeroed and z is copied from HUD0, so the modal shares that layer's depth.
        this.transform.position = Vector3.zero;
        Vector3 pos = this.transform.position;
        pos.z = SingletonAppMonoBehaviour<Common>.instance.transform.Find("HUD0").position.z;
        this.transform.position = pos;

        SetDocument();
        StartCoroutine("SetIcon");
    }

    private void SetDocument()
    {
        titleLabel.text = string.Format(Localization.instance.Get("TEMPORARY_EQUIPMENT_TITLE"), document.s("level"));
        descriptionLabel.text = string.Format(Localization.instance.Get("TEMPORARY_EQUIPMENT_BODY"), document.s("level"), document.s("usable_hours"));
        diaCostLabel.text = document.i("coin").ToString("N0");
        // Holdings come from the cached "user_coin" amount and the user's gacha_point; N0 adds
        // group separators and drops decimals.
        diaPossessionLabel.text = SingletonAppMonoBehaviour<Common>.instance.cache.Get("user_coin").i("amount").ToString("N0");
        goldCostLabel.text = document.i("gacha_point").ToString("N0");
        goldPossessionLabel.text = SingletonAppMonoBehaviour<Common>.instance.user.i("gacha_point").ToString("N0");
    }

    private IEnumerator SetIcon()
    {
        var _filename = document.s("asset_name");

        // Clears earlier errors, requests the bundle and polls each frame; on error the icon
        // texture is left unchanged.
        SingletonAppMonoBehaviour<AssetResources>.instance.ClearError();
        SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(_filename);

        while (!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone())
            yield return 0;
        if (SingletonAppMonoBehaviour<AssetResources>.instance.IsError())
            yield break;

        var _asset = SingletonAppMonoBehaviour<AssetResources>.instance.GetAssetByName(_filename);
        iconTexture.mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>(_asset.name);
    }

    public void Hide()
    {
        SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(baseGo, overlay);
    }

    public void ExecuteDiaButton()
    {
        Execute("coin", "TEMPORARY_EQUIPMENT_CONFIRM_BODY_DIA", document.i("coin"));
    }

    public void ExecuteGoldButton()
    {
        Execute("gacha_point", "TEMPORARY_EQUIPMENT_CONFIRM_BODY_GOLD", document.i("gacha_point"));
    }

    private void Execute(string _contentTypeName, string _confirmBodyKey, int _cost)
    {
        // Both buttons stay off while the confirmation is pending, so neither can start a second
        // request.
        ChangeExecuteButtonStatus(false);

        var url = string.Format("/guilds/temporary_equipment_update?level={0}&content_type_name={1}",
            document.s("level"), _contentTypeName);

        var modal = SingletonAppMonoBehaviour<Common>.instance.modal;
        modal.Init(string.Format(Localization.instance.Get("TEMPORARY_EQUIPMENT_CONFIRM_TITLE"), document.s("level")), false);
        modal.SetBody(string.Format(Localization.instance.Get(_confirmBodyKey), _cost.ToString("N0"), document.s("level"), document.s("usable_hours")));
        modal.SetCallback(url, delegate (JSONObject _json)
        {
            var _res = new Document(_json);
            // On success the buttons stay disabled, and this callback does not hide the modal.
            if (_res.s("status") == "success")
            {
                foreach (var kv in SingletonAppMonoBehaviour<Common>.instance.pages)
                {
                    var _gcp = kv.Value.GetComponentInChildren<GuildEquipmentListParts>();
                    if (_gcp != null)
                    {
                        foreach (var _p in _gcp.guildEquipmentListRows)
                        {
                            _p.UpdateDisplay();
                        }
                    }
                }
            }
            else
            {
                ChangeExecuteButtonStatus(true);
            }
        });
        modal.SetNoCallback(delegate () { ChangeExecuteButtonStatus(true); });
        modal.ShowYesNoModal();
    }

    public void CancelButton()
    {
        Hide();
    }

    private void ChangeExecuteButtonStatus(bool _enabled)
    {
        diaExecuteButton.isEnabled = _enabled;
        goldExecuteButton.isEnabled = _enabled;
    }
}
