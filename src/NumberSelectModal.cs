/*
 * Builds a count-picker modal from a server document. Init lays out the title, icon, frame, two
 * body labels, count range and execute button, and hides any widget whose section is missing. The
 * up and down buttons step countValue between countMin and countMax. After each step UpdateLabel
 * refreshes the count text, the arrow states and the ::total:: body text. Holding an arrow repeats
 * the step through a coroutine, and ExecuteButton sends the chosen count once, hiding the modal
 * when the server answers.
 */
using System;
using UnityEngine;

public class NumberSelectModal : MonoBehaviour {
	protected PageBase parentPage;

	protected Document doc;

	public UILabel		titleLabel;
	public string		url;
	public string		parentPanel;

	public UISprite		iconRectSprite;
	public UITexture	iconTexture;
	public UILabel		bodyLabel;
	public UILabel		bodyLabel2;
	
	[SerializeField]
	private Count count;
	public UILabel		countLabel { get { return count.countLabel; } }
	public UIImageButton	upButton { get { return count.upButton; } }
	public UIImageButton	downButton { get { return count.downButton; } }
	public UIImageButton	executeButton { get { return count.executeButton; } }

	/// <summary>
	/// Without a "count" section these keep their initial values, so max 0 and value 0 leave both
	/// arrows disabled.
	/// </summary>
	public  float		countValue    = 0;
	public  float		countMax      = 0;
	public  float		countMin      = 0;
	public  float		countStep     = 1;
	public  string		countDigit     = "";
	public string		textFormat;
	public int			price;

	/// <summary>
	/// Set by the first ExecuteButton call so further taps send nothing.
	/// </summary>
	private bool		isExecuting = false;

	[Serializable]
	public class Count {
		public UILabel countLabel;
		public UIImageButton upButton;
		public UIImageButton downButton;
		public UIImageButton executeButton;
	}

	public void Init(Document _doc, PageBase _parentPage) {
		doc = _doc;

		titleLabel.text = doc.s("title", string.Empty);

		if(doc.has("icon"))
		{
			Document iconDoc = doc.doc("icon");

			var positionX	= iconDoc.f("x", 0);
			var positionY	= iconDoc.f("y", 0);
			var positionZ	= iconDoc.f("z", -1);
			var scaleX		= iconDoc.f("scaleX", 100);
			var scaleY		= iconDoc.f("scaleY", 100);

			Common.instance.StartPageCoroutine(_parentPage.SetTexture(iconDoc.s ("asset_name", string.Empty), iconTexture));
			iconTexture.transform.localPosition	= new Vector3(positionX, positionY, positionZ);
			iconTexture.transform.localScale	= new Vector3(scaleX, scaleY, 1);
		}else{
			iconTexture.gameObject.SetActive(false);
		}

		if(doc.has("icon_rect"))
		{
			Document rectDoc = doc.doc("icon_rect");
			var positionX	= rectDoc.f("x", 0);
			var positionY	= rectDoc.f("y", 0);
			var positionZ	= rectDoc.f("z", 0);
			var scaleX		= rectDoc.f("scaleX", 140);
			var scaleY		= rectDoc.f("scaleY", 140);

			iconRectSprite.transform.localPosition	= new Vector3(positionX, positionY, positionZ);
			iconRectSprite.transform.localScale		= new Vector3(scaleX, scaleY, 1);
		}else{
			iconRectSprite.gameObject.SetActive(false);
		}

		if(doc.has("body"))
		{
			Document bodyDoc = doc.doc("body");
			
			bodyLabel.text		= bodyDoc.s ("text", string.Empty);
			var positionX		= bodyDoc.f ("x", -80);
			var positionY		= bodyDoc.f ("y", 60);
			var positionZ		= bodyDoc.f ("z", -1);
			var scaleX			= bodyDoc.f ("scaleX", 10);
			var scaleY			= bodyDoc.f ("scaleY", 10);

			_parentPage.SetLabelOption(bodyDoc, bodyLabel);
			bodyLabel.transform.localPosition	= new Vector3(positionX, positionY, positionZ);
			bodyLabel.transform.localScale		= new Vector3(scaleX, scaleY, 1);
			
			// text_format and price feed UpdateTextFormat, which rewrites the bodyLabel text from
			// them.
			textFormat		= bodyDoc.s ("text_format", string.Empty);
			price			= bodyDoc.i ("price", 0);
		}else{
			bodyLabel.gameObject.SetActive(false);
		}

		if(doc.has("body2"))
		{
			Document bodyDoc = doc.doc("body2");

			bodyLabel2.text		= bodyDoc.s ("text", string.Empty);
			var positionX		= bodyDoc.f ("x", -80);
			var positionY		= bodyDoc.f ("y", 60);
			var positionZ		= bodyDoc.f ("z", -1);
			var scaleX			= bodyDoc.f ("scaleX", 10);
			var scaleY			= bodyDoc.f ("scaleY", 10);
			
			_parentPage.SetLabelOption(bodyDoc, bodyLabel2);

			bodyLabel2.transform.localPosition	= new Vector3(positionX, positionY, positionZ);
			bodyLabel2.transform.localScale		= new Vector3(scaleX, scaleY, 1);
		}else{
			bodyLabel2.gameObject.SetActive(false);
		}
		
		if (doc.has ("count")) {
			Document selectCountDoc	= doc.doc("count");
			countMax	= selectCountDoc.f("max", 0);
			countMin	= selectCountDoc.f("min", 0);
			countStep	= selectCountDoc.f("step", 1);
			countValue	= selectCountDoc.f("default", 1);
			// The digit setting becomes a numeric format, e.g. digit 2 gives "N2" and shows 1234.5
			// as 1,234.50.
			countDigit	= string.Format("N{0}", selectCountDoc.i("digit", 0));
		}
		UpdateTextFormat();

		if(doc.has ("button")) {
			Document executeDoc		= doc.doc("button");
			url						= executeDoc.s("url", string.Empty);
			executeButton.UpdateTargetLabelText(executeDoc.s("label", string.Empty));
			string style = executeDoc.s("style", "yellow");
			Common.instance.modal.SetButtonStyle(executeButton, style);
		}
		UpdateLabel();
	}

	public void Hide() {
		// Only the modal is destroyed; the overlay belongs to Common and stays.
		Common.instance.TweenZoomOut(gameObject, Common.instance.overlayGo, delegate{
			Destroy(gameObject);
		} );
	}
	public void Show() {
		Common.instance.TweenZoomIn(gameObject, Common.instance.overlayGo);
		// Moves the modal to the world origin, then copies HUD0's z so it sits at the HUD depth.
		transform.position = Vector3.zero;

		Vector3 _pos = transform.position;
		_pos.z = Common.instance.transform.Find("HUD0").position.z;
		transform.position = _pos;
	}

	protected void UpdateLabel() {
		countLabel.text = countValue.ToString(countDigit);
		// At or above max the up arrow is disabled; at or below min the down arrow is.
		if (countMax <= countValue) {
			upButton.isEnabled = false;
		} else {
			upButton.isEnabled = true;
		}

		if (countValue <= countMin) {
			downButton.isEnabled = false;
		} else {
			downButton.isEnabled = true;
		}
		UpdateTextFormat();
	}

	public void CancelButton() {
		Hide();
	}

	public void UpButton() {
		if (countMax <= countValue)
		{
			return;
		}
		Common.instance.audioManager.PlaySE("sound/S-3");
		
		// Clamps to max, e.g. value 9, step 2 and max 10 give 10 rather than 11.
		countValue = Math.Min (countValue + countStep, countMax);
		UpdateLabel();
	}
	
	public void DownButton() {
		if (countValue <= countMin) {
			return;
		}
		Common.instance.audioManager.PlaySE("sound/S-4");
		
		countValue = Math.Max (countValue - countStep, countMin);
		UpdateLabel();
	}

	private void UpButtonPress() {
		StopCoroutine("DownButtonPressCoroutine");
		// Coroutines started by name can be stopped by name, so pressing one arrow cancels the
		// other arrow's repeat.
		StartCoroutine("UpButtonPressCoroutine");
	}

	private void DownButtonPress() {
		StopCoroutine("UpButtonPressCoroutine");
		StartCoroutine("DownButtonPressCoroutine");
	}

	private void UpButtonRelease() {
		StopCoroutine("UpButtonPressCoroutine");
	}

	private void DownButtonRelease() {
		StopCoroutine("DownButtonPressCoroutine");
	}

	private void UpdateTextFormat() {
		// Replaces ::total:: with count times price, grouped with no decimals, e.g. count 3 and
		// price 1500 give 4,500.
		if(textFormat != string.Empty) {
			bodyLabel.text = textFormat.Replace("::total::", string.Format("{0:#,0}",countValue * price));
		}
	}

	public void ExecuteButton() {
		if (isExecuting) {
			return;
		} else {
			isExecuting = true;
		}

		// The count is appended after "&", so url is expected to carry a query string already.
		url += string.Format("&count={0}"
			, countValue
			);

		// Hide and ResponseFilter run only once the server answers.
		JSONRequester.GetFromServer(Setting.getBaseURL() + url, delegate(JSONObject _json) {
			Hide();
			Common.instance.ResponseFilter(_json, false, true);
		} );
	}

	System.Collections.IEnumerator UpButtonPressCoroutine() {
		UpButton();

		// The first step fires at once; after 0.6 seconds the step repeats every 0.05 seconds
		// until the release handler stops it. At the limit UpButton returns early, so no sound
		// plays.
		yield return new WaitForSeconds(0.6f);

		while(true) {
			UpButton();
			yield return new WaitForSeconds(0.05f);
		}
	}

	System.Collections.IEnumerator DownButtonPressCoroutine() {
		DownButton();

		yield return new WaitForSeconds(0.6f);

		while(true) {
			DownButton();
			yield return new WaitForSeconds(0.05f);
		}
	}
}
