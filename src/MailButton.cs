/*
 * Opens a support-contact chooser. While Common reports recording it only shows a notice.
 * Otherwise it fills SelectModal with the support_addresses constants and opens the picked entry,
 * either as a URL or as a mailto link whose body carries user and device details. An overlay is
 * made on the first click and reused later.
 */
using System;
using UnityEngine;

public class MailButton : MonoBehaviour
{
	[SerializeField]
	private SelectModal selectModal;

	private GameObject overlayGo;

	private void OnClick()
	{
		if (SingletonAppMonoBehaviour<Common>.instance.IsRecording)
		{
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_SORRY"), Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING"));
			return;
		}
		Document doc = SingletonAppMonoBehaviour<Common>.instance.cache.consts.doc("support_addresses");
		selectModal.Init(doc, delegate(Document _doc)
		{
			string text = string.Empty;
			// Entries with a url open directly and leave the modal open; the others build an
			// email.
			if (_doc.has("url"))
			{
				text = _doc.s("url", string.Empty);
				Application.OpenURL(text);
			}
			else
			{
				string text2 = _doc.s("value", string.Empty);
				string text3 = Uri.EscapeUriString(_doc.s("subject", string.Empty));
				Document user = SingletonAppMonoBehaviour<Common>.instance.user;
				string text4 = _doc.s("body", string.Empty);
				text4 = text4.Replace("\\n", "\n");
				// The nickname, user id, device model and app version placeholders are filled in
				// before the body is escaped with EscapeUriString, like the subject.
				text4 = text4.Replace("<nickname>", user.s("name", string.Empty)).Replace("<user_id>", user.s("id", string.Empty)).Replace("<device_name>", SystemInfo.deviceModel)
					.Replace("<app_version>", Setting.VersionNumber);
				text4 = Uri.EscapeUriString(text4);
				text = "mailto:" + text2 + "?subject=" + text3 + "&body=" + text4;
				Application.OpenURL(text);
				selectModal.Hide();
			}
		});
		if (overlayGo == null)
		{
			overlayGo = UnityEngine.Object.Instantiate(SingletonAppMonoBehaviour<Common>.instance.overlayGo, Vector3.zero, Quaternion.identity) as GameObject;
			overlayGo.transform.parent = base.transform.parent;
			overlayGo.transform.localScale = SingletonAppMonoBehaviour<Common>.instance.overlayGo.transform.localScale;
			// The overlay sits 10 units below HUD0's z.
			overlayGo.transform.position = new Vector3(0f, 0f, SingletonAppMonoBehaviour<Common>.instance.transform.Find("HUD0").transform.position.z - 10f);
		}
		selectModal.Show(overlayGo);
	}
}
