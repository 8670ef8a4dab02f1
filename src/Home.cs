/*
 * Runs the home page's startup flow. OnPrepare reports a launch host to the server once per
 * distinct host. OnShown waits for any running story, then shows the daily stamp popup at most
 * once per calendar value. OnLoad decides whether to nag about an unset password, at most once per
 * 24 hours. Dismissing that nag or closing the password modal leads to the pickup-info modal. The
 * pickup modal shows one unseen, currently valid notice and tracks which notices were seen in
 * PlayerPrefs. It stores them as a Base64 BinaryFormatter blob that is read back through a
 * type-restricting binder.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;

public class Home : PageBase
{
    public UIPanel pickupInfoPanel;
    public Password passwordModal;

    GameObject passwordModalGo { get { return passwordModal.gameObject; } }
    GameObject pickupInfoModalGo { get { return pickupInfoPanel.gameObject; } }
    /// <summary>
    /// Looked up with GetComponent on every access rather than cached.
    /// </summary>
    PickupInfoParts pickupInfoParts { get { return pickupInfoModalGo.GetComponent<PickupInfoParts>(); } }

    public override IEnumerator OnPrepare()
    {
        string baseURL;
        string _host = common.GetHost();

        // schemePosted remembers the last host sent, so the request is made only when the host is
        // non-empty and differs from it.
        if (_host != null && _host != string.Empty && common.schemePosted != _host)
        {
            common.schemePosted = _host;
            baseURL = Setting.getBaseURL() + "/users/post_host?host=" + _host;
            yield return JSONRequester.GetFromServer(baseURL, (JSONObject _json) => {
                common.ResponseFilter(_json, false, true);
            });
        }
    }

    public override IEnumerator OnShown()
    {
        if ((common.storyTrigger != null) && (common.storyTrigger.storyViewer != null))
        {
            // The stamp popup must not appear over a running story, so this waits for the viewer
            // to finish first.
            yield return StartCoroutine(common.storyTrigger.storyViewer.WaitForEnd());
        }

        var stamp = common.cache.Get("user_stamp");
        if (0 < stamp.Count)
        {
            string date = UnityEngine.PlayerPrefs.GetString("LYYYYMMDD");
            string today = stamp.s("yyyymmdd");
            // PlayerPrefs keeps the last shown date string. It is updated before the popup opens,
            // so closing the app mid-popup still counts that day as shown.
            if (date != today)
            {
                UnityEngine.PlayerPrefs.SetString("LYYYYMMDD", today);
                PopupParts popupParts = common.ShowDetailPopup(stamp);
                yield return StartCoroutine(popupParts.WaitForClosed());
            }
        }
    }

    public override IEnumerator OnLoad()
    {
        bool isPasswordDialogShowed = false;

        // PasswordRecommend holds the server time of the last prompt. 0 means never stored.
        var lastedRecommend = PlayerPrefs.GetInt("PasswordRecommend");
        if (lastedRecommend == 0)
        {
            // On first run 1 is stored instead of a time. On the next launch, 1 < now - 86400
            // holds for any realistic server time, so the check can prompt then.
            PlayerPrefs.SetInt("PasswordRecommend", 1);
        }
        else
        {
            // Example: last prompt at 1,000,000 gives a prompt again only once server time exceeds
            // 1,086,400.
            if (lastedRecommend < Common.GetServerTime() - (24 * 60 * 60))
            {
                if (common.cache.Get("user_setting").s("masked_password") == string.Empty)
                {
                    // Yes opens the password modal. No goes straight to the pickup notice, so the
                    // pickup notice always follows this dialog.
                    common.modal.ShowYesNoModal(Localization.instance.Get("COMMON_TITLE_CAUTION"),
                        Localization.instance.Get("C_PASSWORDRECOMMENDPARTS_INFO_NO_SET_PASSWORD_CONF"),
                        () =>
                    {
                        ShowPasswordModal();
                    },
                    () =>
                    {
                        ShowPickupInfoModal();
                    });
                    isPasswordDialogShowed = true;
                }
                // The timestamp is refreshed whenever the 24-hour window has passed, even when a
                // password is already set, so the check runs at most daily.
                PlayerPrefs.SetInt("PasswordRecommend", (int)Common.GetServerTime());
            }
        }

        // When the dialog is up, its buttons take over showing the pickup modal. Showing it here
        // too would stack both modals.
        if (isPasswordDialogShowed)
        {
            yield break;
        }

        ShowPickupInfoModal();
    }

    public void PasswordModalCloseButtonClick()
    {
        // Once the zoom-out finishes, the pickup notice is shown, continuing the same flow as
        // answering No.
        common.TweenZoomOut(passwordModalGo, common.overlayGo, () =>
        {
            ShowPickupInfoModal();
        });
    }

    public void PickupModalCloseButtonClick()
    {
        common.TweenZoomOut(pickupInfoModalGo, common.overlayGo, null);
    }

    void ShowPasswordModal()
    {
        Action showModal = () =>
        {
            passwordModalGo.SetActive(true);
            passwordModal.OnShow();

            common.overlayGo.SetActive(true);
            common.TweenZoomIn(passwordModalGo, common.overlayGo);
        };

        // Uses the cached settings when present. Otherwise it fetches them with a loading
        // indicator and opens the modal only if a response arrived.
        if (common.cache.Has("user_setting"))
        {
            showModal();
        }
        else
        {
            common.loading.Show();
            var url = Setting.getBaseURL() + "/user_settings/";
            JSONRequester.GetFromServer(url, (JSONObject _json) => {
                common.loading.Hide();
                common.ResponseFilter(_json, false, true);
                if (_json != null) {
                    showModal();
                }
            });
        }
    }

    void ShowPickupInfoModal()
    {
        Action showModal = () =>
        {
            // The stored dictionary maps a notice id to the Unix time it was first shown.
            string pickupInfos = PlayerPrefs.GetString("pickupInfos", string.Empty);
            Dictionary<int, int> showedPickupInfos;

            if (pickupInfos == string.Empty)
            {
                showedPickupInfos = new Dictionary<int, int>();
            }
            else
            {
                showedPickupInfos = Deserialize<Dictionary<int, int>>(pickupInfos);
            }

            var unshowedInfos = common.cache.Get("pickup_infos").docList;
            List<int> pickupInfoIdList = new List<int>();
            Document showPickupInfo = null;

            bool hasUnshowedPickupInfo = false;
            foreach (var unshowedInfo in unshowedInfos)
            {
                var pickupInfoId = unshowedInfo.i("id");
                // Every current id is collected, even after one is chosen, so the pruning step
                // below sees the full server list.
                pickupInfoIdList.Add(pickupInfoId);

                // Only the first notice that is valid now and not yet seen is picked. Later ones
                // wait for a later call.
                if (hasUnshowedPickupInfo)
                {
                    continue;
                }

                if (!PageBase.IsValidTime(unshowedInfo.i("began_sec"), unshowedInfo.i("ended_sec")))
                {
                    continue;
                }

                if (showedPickupInfos.ContainsKey(pickupInfoId))
                {
                    continue;
                }

                showPickupInfo = unshowedInfo;
                showedPickupInfos.Add(pickupInfoId, ToUnixTime(DateTime.Now));
                hasUnshowedPickupInfo = true;
            }

            // A copy is edited because removing keys from the dictionary being enumerated would
            // throw. Ids no longer sent by the server are dropped so the stored set does not grow.
            var newShowedPickupInfos = new Dictionary<int, int>(showedPickupInfos);
            foreach (KeyValuePair<int, int> dic in showedPickupInfos)
            {
                if (!pickupInfoIdList.Contains(dic.Key))
                {
                    newShowedPickupInfos.Remove(dic.Key);
                }
            }
            showedPickupInfos = newShowedPickupInfos;

            if (showPickupInfo != null)
            {
                pickupInfoModalGo.SetActive(true);
                pickupInfoParts.Show(showPickupInfo);

                common.overlayGo.SetActive(true);
                common.TweenZoomIn(pickupInfoModalGo, common.overlayGo);
                // Saved only when a notice is shown, so pruning alone is never persisted.
                PlayerPrefs.SetString("pickupInfos", Serialize(showedPickupInfos));
            }
        };

        // Without cached pickup_infos nothing is shown and nothing is saved.
        if (common.cache.Has("pickup_infos"))
        {
            showModal();
        }
    }

    #region UTILITY

    /// <summary>
    /// Restricts what BinaryFormatter may rebuild to the listed mscorlib types.
    /// </summary>
    sealed class AllowedTypesBinder : SerializationBinder
    {
        static readonly string[] allowedPrefixes = {
            "System.Collections.Generic.Dictionary`2",
            "System.Collections.Generic.KeyValuePair`2",
            "System.Collections.Generic.GenericEqualityComparer`1",
            "System.Collections.Generic.EqualityComparer`1",
            "System.Int32",
        };

        /// <summary>
        /// Returning null leaves the formatter to resolve an allowed type itself. Any other type,
        /// or an assembly other than mscorlib, throws. Deserialize therefore fails on a blob that
        /// contains one.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (assemblyName != null && assemblyName.StartsWith("mscorlib") && typeName != null)
            {
                foreach (var prefix in allowedPrefixes)
                {
                    if (typeName.StartsWith(prefix))
                    {
                        return null;
                    }
                }
            }
            throw new SerializationException("Type not allowed: " + typeName);
        }
    }

    public static string Serialize<T>(T obj)
    {
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();
        bf.Serialize(ms, obj);
        // Encodes the stream's underlying buffer as Base64 so the binary data fits in a
        // PlayerPrefs string.
        return Convert.ToBase64String(ms.GetBuffer());
    }

    public static T Deserialize<T>(string str)
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new AllowedTypesBinder();
        MemoryStream ms = new MemoryStream(Convert.FromBase64String(str));
        return (T)bf.Deserialize(ms);
    }

    public static DateTime FromUnixTime(int unixTime)
    {
        DateTime UnixO = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Example: 86400 becomes 1970-01-02 00:00 UTC.
        return UnixO.AddSeconds(unixTime);
    }

    public static int ToUnixTime(DateTime date)
    {
        DateTime UnixO = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Convert.ToInt64 rounds the fractional seconds to the nearest whole number before
        // narrowing to int, so 1.6 seconds after the epoch yields 2.
        return (int)System.Convert.ToInt64((date - UnixO).TotalSeconds);
    }

    #endregion
}
