/*
 * Sets up a page's header bar from the page's option document each time options load. It shows
 * either the back button or a left label, fills the two-part title, and can show a help image
 * whose texture loads in a coroutine. The first load saves the right title label's position and
 * the title sprite's scale, and every later load places them from those saved values. Public
 * methods change the labels and back button afterwards, and the click handlers confirm a tutorial
 * or zoom the help image over the shared overlay.
 */
using UnityEngine;

public class HeaderParts : PagePartsBase {
	public GameObject backButtonGo;
	public UILabel leftLabel;
	public GameObject titleLabelGo;
	public UILabel titleLeftLabel;
	public UILabel titleRightLabel;
	public GameObject helpImageGo;
	public UITexture helpTexture;
	public UIImageButton helpButton;
	public UISprite titleSprite;

	/// <summary>
	/// Saved on the first OnLoadOption; Vector3.zero means not yet saved, so an original value that
	/// really is zero is read again on every load.
	/// </summary>
	private Vector3 orgTitleRightLabelPos = Vector3.zero;
	private Vector3 orgTitleSpriteScale = Vector3.zero;

	public override void OnLoadOption () {

		//attemp to work around weird dynamic font bug
		if (orgTitleRightLabelPos == Vector3.zero) {
			orgTitleRightLabelPos = titleRightLabel.transform.localPosition;
		}

		if (orgTitleSpriteScale == Vector3.zero) {
			orgTitleSpriteScale = titleSprite.transform.localScale;
		}

		//attempt to work around a dynamic font bug in UIInput
		//without this line, entering text in UIInput causes everything to bug out
		titleRightLabel.lineWidth = 0;

		var key = "display";
		// The display option defaults to true; when it is false the whole header is deactivated,
		// but the help-button block at the end still runs.
		var display = option.b (key, true);
		gameObject.SetActive (display);

		if (display) {

			// --- back button / left label
			if (common.currentPage.ShouldShowHeaderBackButton()) {
				backButtonGo.SetActive (true);
				leftLabel.gameObject.SetActive (false);
			} else {
				backButtonGo.SetActive (false);
				key = "left_label";
				// An explicit left_label text always shows the label; without one,
				// display_left_label (default false) only toggles the label's existing text.
				if (option.has (key)) {
					leftLabel.text = option.s (key, string.Empty);
					leftLabel.gameObject.SetActive (true);
				} else {
					key = "display_left_label";
					display = option.b (key, false);
					leftLabel.gameObject.SetActive (display);
				}
			}

			// --- title label
			bool display_left_label = false;
			key = "title_left_label";
			if (option.has (key)) {
				titleLeftLabel.text = option.s (key, string.Empty);
				titleLabelGo.SetActive (true);
				display_left_label = true;
			} else {
				titleLeftLabel.text = string.Empty;
				titleLabelGo.SetActive (false);
			}

			key = "title_right_label";
			if (option.has (key)) {
				titleRightLabel.text = option.s (key, string.Empty);
				titleLabelGo.SetActive (true);
			} else {
				titleRightLabel.text = string.Empty;
				if (!display_left_label) {
					titleLabelGo.SetActive (false);
				}
			}

			// --- help button
			key = "page_help_button";
			helpImageGo.transform.localScale = Vector3.zero;
			// The right title label's x is 183 without a help image and 168 with one. The final
			// block below then sets the position again from the saved original.
			var titleLabelXOffset = 183.0f;
			if (option.has (key)) {
				var helpDoc = option.doc (key);
				helpButton.gameObject.SetActive (true);
				helpImageGo.SetActive (true);
				this.UpdateWidgetTransform (helpDoc, helpTexture);
				StartCoroutine (this.SetTexture (helpDoc.s ("asset_name", string.Empty), helpTexture));
				titleLabelXOffset = 168f;
			} else {
				helpButton.gameObject.SetActive (false);
				helpImageGo.SetActive (false);
			}
			var _titleRightPos = titleRightLabel.transform.localPosition;
			_titleRightPos.x = titleLabelXOffset;
			titleRightLabel.transform.localPosition = _titleRightPos;

		}
		//ヘルプボタンのデフォルト挙動を変更、タイトルスプライトの大きさを変更
		bool DrawingHelpButtons = false;
		if (page.partsOptions.ContainsKey ("StoryTrigger")) {
			if (!page.pageMessage.data.ContainsKey ("mode") || page.pageMessage.data ["mode"] == "index") {
				DrawingHelpButtons = true;
			}
		}

		if (DrawingHelpButtons) {
			// The two branches differ by 15 units: here the label moves 15 left of its saved
			// position and the sprite keeps its saved scale; otherwise the label stays put and the
			// sprite's x scale grows by 15.
			titleRightLabel.transform.localPosition = orgTitleRightLabelPos + new Vector3 (-15.0f, 0.0f, 0.0f);
			titleSprite.spriteName = "bg-title_short";
			titleSprite.transform.localScale = orgTitleSpriteScale;
			helpButton.gameObject.SetActive (true);
		} else {
			titleRightLabel.transform.localPosition = orgTitleRightLabelPos;
			titleSprite.spriteName = "bg-title";
			titleSprite.transform.localScale = orgTitleSpriteScale + new Vector3 (15.0f, 0.0f, 0.0f);
			helpButton.gameObject.SetActive (false);
		}

	}

	public void ShowBackButton () {
		if (common.currentPage.ShouldShowHeaderBackButton()) {
			backButtonGo.SetActive (true);
		}
	}

	public void HideBackButton () {
		backButtonGo.SetActive (false);
	}

	public void HideTitleLabel () {
		titleLabelGo.SetActive (false);
	}

	public void UpdateTitleLabel (string _right, string _left = "") {
		titleLeftLabel.text = _left;
		titleRightLabel.text = _right;
		titleLabelGo.SetActive (true);
	}

	public void UpdateLeftLabel (string _message) {
		leftLabel.text = _message;
	}
	public void PageTutorialClick(){
		SingletonAppMonoBehaviour<Common>.instance.modal.
			ShowYesNoModal(Localization.instance.Get("COMMON_TITLE_CONFIRM"),
				Localization.instance.Get("PAGE_TUTORIAL_CONFIRM"),
				() => {common.storyTrigger.ManualShow ();},
				() => {Debug.Log("Noop");});


	}
	//ヘルプボタン
	public void PageHelpClick(){
		var go_pos = helpImageGo.transform;
		var go_pos2 = SingletonAppMonoBehaviour<Common>.instance.overlayGo.transform.position;
		go_pos2.z -= 0.1f;
		go_pos.position = go_pos2;
		SingletonAppMonoBehaviour<Common>.
		instance.TweenZoomIn (helpImageGo, SingletonAppMonoBehaviour<Common>.instance.overlayGo, null);
	}
	public void HelpImageClose(){
		SingletonAppMonoBehaviour<Common>.instance.
		TweenZoomOut (helpImageGo, SingletonAppMonoBehaviour<Common>.instance.overlayGo, null);
	}
}
