/*
 * Handles the nickname entry panel. The confirm button is enabled only while the field has text.
 * InputNameFinish rejects names over 8 characters with a caution modal, or else stores the name in
 * UserInfo and destroys the panel.
 */
using UnityEngine;

public class InputName : MonoBehaviour
{
	#region コンポーネント
	UIInput inputName;

	GameObject selectButton;

	UIImageButton iamgeButton;

	#endregion

	#region publicメソッド
	/// <summary>
	///	名前入力完了
	/// </summary>
	public void InputNameFinish()
	{
		string name = inputName.text;

		// Length counts UTF-16 characters. On failure the panel stays open so the user can edit.
		if (8 < name.Length) {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
				Localization.instance.Get("COMMON_TITLE_CAUTION"),
				Localization.instance.Get("COMMON_INFO_NAME_INPUT_VERIFY"));
			return;
		}

		UserInfo.Instance.NickName = name;

		Destroy(gameObject);
	}
	#endregion


	#region privateメソッド
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// Requires children named InputName and InputNameSelectImageButton; Start must run before
		// Update reads these.
		inputName = gameObject.transform.FindChild("InputName").gameObject.GetComponent<UIInput> ();

		selectButton = gameObject.transform.FindChild ("InputNameSelectImageButton").gameObject;

		iamgeButton = selectButton.GetComponent<UIImageButton> ();

		inputName.defaultText = Localization.instance.Get ("C_INPUTNAME_INFO_NAME_INPUT_DEFAULT");
	}
	public void Update()
	{
		// Re-checked every frame, so clearing the field disables the button again.
		if (0 < inputName.text.Length) {
			iamgeButton.isEnabled = true;

		}else{
			iamgeButton.isEnabled = false;
		}
	}
	#endregion
}
