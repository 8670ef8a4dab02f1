/*
 * Builds a swipeable gallery of document rows in an NGUI grid, centres the chosen row, and
 * overlays close, switch, background and arrow controls that fade out while the screen is
 * untouched. Show instantiates the prefab and calls InitGallery, which fills the grid, wires the
 * centring and swipe callbacks and starts the idle-fade coroutine. Each time centring finishes,
 * the controls, arrows, name label and loading watcher are refreshed for the centred row. The
 * landscape flag drives UpdateControllerPartsTr, which repositions the controls and changes the
 * cell width. The selected background id is kept in currentBgId and saved in PlayerPrefs.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class GalleryParts : MonoBehaviour {
	
	public enum TargetType {
		Unit,
		Monster,
	}
	/// <summary>
	/// Set by Show before InitGallery; in this class it only decides, through TargetIsUnit, whether
	/// a background click may toggle withStageImage.
	/// </summary>
	public TargetType targetType;
	public GameObject loadingGo;
	public UIDraggablePanel draggablePanel;
	public UIGrid grid;
	public UICenterOnChild centerOnChild;
	public GameObject rowPrefab;
	public UITexture bgTexture;
	public UILabel nameLabel;
	public GameObject rightArrowGo;
	public GameObject leftArrowGo;
	public GameObject controllPartsBaseGo;
	/// <summary>
	/// Rows in document order; the arrow and swipe methods look up indexes in this list rather than
	/// in the grid's child order.
	/// </summary>
	public List<GameObject> rowGos;
	public AssistDrag assistDrag;
	
	/// <summary>
	/// Id of the background shown or being loaded; set at the start of LoadBgImage and persisted by
	/// the selector's second callback.
	/// </summary>
	string currentBgId;
	private TweenAlpha tweenAlpha;
	/// <summary>
	/// Records which fade was last started: 1.0 fully shown, 1.5 half faded, 2.5 hidden.
	/// WaitAndHideControllerParts uses it to start each tween only once, and GalleryBackgroundClick
	/// treats any value above 1.0 as faded.
	/// </summary>
	private float tweenAlphaValue = 1.0f;
	private bool landscape;
	public bool withStageImage = true;
	public SelectModal selectModal;
	
	public bool TargetIsUnit{
		get{ return targetType == TargetType.Unit; }
	}
	public bool TargetIsMonster{
		get{ return targetType == TargetType.Monster; }
	}
	
	/// <summary>
	/// Loads and parents the gallery prefab, sets the target type and fills the grid, then plays a
	/// sound and fades the whole gallery in.
	/// </summary>
	static public GalleryParts Show( TargetType _targetType, Transform _parent, List<Document> _documents, Document _selectedDocument ){
		GameObject go = (GameObject) MonoBehaviour.Instantiate( (GameObject) Resources.Load("Common/PageParts/GalleryParts") );
		go.transform.parent = _parent;
		go.transform.localPosition = new Vector3( -205, 0.0f, -170 );
		GalleryParts galleryParts = go.GetComponent<GalleryParts>();
		galleryParts.targetType = _targetType;
		galleryParts.InitGallery( _documents, _selectedDocument );
		
		Common common = SingletonAppMonoBehaviour<Common>.instance;
		common.audioManager.PlaySE( "sound/S-2", 1.0f, 0.0f, 1.0f );
		common.TweenFadeIn( go, null, null );
		return galleryParts;
	}
	
	/// <summary>
	/// An empty id hides the background texture; otherwise LoadImage activates the texture only
	/// once the asset load coroutine has completed.
	/// </summary>
	private void LoadBgImage( string _bgId="" ){
		string assetName;
		currentBgId = _bgId;
		if( _bgId == string.Empty ){
			bgTexture.gameObject.SetActive( false );
		}
		else{
			assetName = "storybackground/storybackground" + _bgId;
			StartCoroutine( LoadImage( assetName, _bgId, bgTexture) );
		}
	}
	
	public void InitGallery( List<Document> _documents, Document _selectedDocument ){
		// With no saved key, GetString yields an empty string, so the background starts hidden.
		LoadBgImage( PlayerPrefs.GetString("gallery_bg_id") );
		
		// 一度中身を空に
		foreach( Transform t in grid.transform ){
			GameObject.Destroy(t.gameObject);
		}
		
		landscape = true;
		rowGos = new List<GameObject>();
		
		GameObject selectedGo = null;
		int counter = 0;
		foreach( Document d in _documents ){
			// Rowを生成
			GameObject go = (GameObject) MonoBehaviour.Instantiate( rowPrefab );
			go.transform.parent = grid.transform;
			go.SetActive(true);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			
			// Documentを反映
			GalleryListRow howToPlayRow = go.GetComponent<GalleryListRow>();
			howToPlayRow.document = d;
			// Four-digit names keep name order equal to list order, e.g. 0009 before 0010, which
			// matters because the grid is sorted below.
			go.name = counter.ToString("D4");
			counter++;
			
			// Rows are matched by numeric id, with 0 when it is missing; if several documents
			// share the selected id, the last of them is centred.
			if( d.i("id",0) == _selectedDocument.i("id",0) ){
				selectedGo = go;
			}
			rowGos.Add(go);
		}
		grid.sorted = true;
		grid.repositionNow = true;
		
		// Runs after each centring, whether from arrows, swipes or layout changes: it shows the
		// controls, restarts the loading watcher and shows the centred row's name, which the arrow
		// methods hid.
		centerOnChild.onFinished = ()=>{
			ShowControllerParts();
			RestartCheckImageLoading();
			nameLabel.gameObject.SetActive(true);
			nameLabel.text = centerOnChild.centeredObject.GetComponent<GalleryListRow>().document.s("name");
		};
		
		if( selectedGo != null ){
			centerOnChild.SetCenteredObject( selectedGo, false, 10000.0f );
		}
		StartCoroutine("WaitAndHideControllerParts" );
		
		assistDrag.OnClickCallback = ChangeBgSelectClick;
		assistDrag.RightCallback = () => {
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE( "sound/S-3", 1.0f, 0.0f, 1.0f );
				GalleryRightArrow();
			};
		assistDrag.LeftCallback = () => {
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE( "sound/S-3", 1.0f, 0.0f, 1.0f );
				GalleryLeftArrow();
			};
		// Applies the landscape layout set above; its cell-width coroutine re-centres the current
		// row once the grid has repositioned.
		UpdateControllerPartsTr();
	}
	
	/// <summary>
	/// Both calls use the method name because StopCoroutine(string) only stops coroutines started
	/// with a string, so only one watcher runs and its counter starts from zero.
	/// </summary>
	void RestartCheckImageLoading(){
		StopCoroutine( "CheckImageLoading" );
		StartCoroutine( "CheckImageLoading" );
	}
	
	//centeredObjectが画像読み込み中の間loadingGOを表示
	IEnumerator CheckImageLoading(){
		// Counts consecutive frames in which the centred row is loading; the indicator appears
		// only from the ninth such frame, so short loads show nothing, and any frame that is not
		// loading resets the count and hides it.
		int count = 0;
		while(true){
			if( centerOnChild.centeredObject.GetComponent<GalleryListRow>().loading ){
				count++;
				if( 8 < count ){
					loadingGo.SetActive( true );
				}
			}else{
				count=0;
				loadingGo.SetActive( false );
			}
			yield return 0;
		}
	}
	
	private void UpdateGalleryArrowDisplay(){
		// At the last row the right arrow hides and at the first row the left one does; with a
		// single row both hide.
		if( rowGos.IndexOf(centerOnChild.centeredObject)+1 == rowGos.Count ){
			rightArrowGo.SetActive(false);
		}else{
			rightArrowGo.SetActive(true);
		}
		if( rowGos.IndexOf(centerOnChild.centeredObject) == 0 ){
			leftArrowGo.SetActive(false);
		}else{
			leftArrowGo.SetActive(true);
		}
	}
	
	public IEnumerator LoadImage( string _assetName, string _imageName, UITexture _image ){
		yield return StartCoroutine( ((IPageComponent)null).SetImageAsset( _assetName, _imageName, _image) );
		_image.gameObject.SetActive(true);
	}
	
	private void GalleryCloseButton(){
		Common common = SingletonAppMonoBehaviour<Common>.instance;
		common.TweenFadeOut( gameObject, null, delegate(){
				Destroy( gameObject );
			} );
	}
	
	private void GalleryRightArrow(){
		nameLabel.gameObject.SetActive( false );
		// Clamped so the last row stays centred, e.g. with 5 rows at index 4, Min(5, 4) keeps
		// index 4.
		int constrainedIndex = Mathf.Min( rowGos.IndexOf(centerOnChild.centeredObject) +1, rowGos.Count-1 );
		centerOnChild.SetCenteredObject( rowGos[constrainedIndex], false );
	}
	
	private void GalleryLeftArrow(){
		nameLabel.gameObject.SetActive( false );
		// Clamped at 0 so the first row stays centred; the label hidden above returns in the
		// onFinished callback.
		int constrainedIndex = Mathf.Max( rowGos.IndexOf(centerOnChild.centeredObject) -1, 0 );
		centerOnChild.SetCenteredObject( rowGos[constrainedIndex], false );
	}
	
	/// <summary>
	/// Polls every 0.1 s: after 1.5 s without a touch the controls fade to half alpha, and after
	/// 2.5 s to zero, after which the arrows are deactivated. tweenAlphaValue keeps the same tween
	/// from restarting on every poll.
	/// </summary>
	IEnumerator WaitAndHideControllerParts(){
		while(true){
			if( 2.5f < SingletonAppMonoBehaviour<AppCamera>.instance.RealtimeSinceLastTouched ){
				if( tweenAlphaValue != 2.5f ){
					tweenAlphaValue = 2.5f;
					tweenAlpha = TweenAlpha.Begin( controllPartsBaseGo, 0.2f, 0 );
					tweenAlpha.onFinished = (UITweener _tw) => {
							rightArrowGo.SetActive(false);
							leftArrowGo.SetActive(false);
						};
				}
			}
			else if( 1.5f < SingletonAppMonoBehaviour<AppCamera>.instance.RealtimeSinceLastTouched ){
				if( tweenAlphaValue != 1.5f ){
					tweenAlphaValue = 1.5f;
					TweenAlpha.Begin( controllPartsBaseGo, 0.2f, 0.5f );
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	void ShowControllerParts(){
		// Resetting to 1.0 lets the idle coroutine fade the controls again after the next quiet
		// period.
		tweenAlphaValue = 1.0f;
		TweenAlpha.Begin( controllPartsBaseGo, 0.2f, 1.0f );
		UpdateGalleryArrowDisplay();
	}
	
	private void GalleryBackgroundClick(){
		Common common = SingletonAppMonoBehaviour<Common>.instance;
		common.audioManager.PlaySE( "sound/S-3", 1.0f, 0.0f, 1.0f );
		// A tap while the controls are faded (value 1.5 or 2.5) only brings them back; a tap while
		// they are visible toggles withStageImage, and only for units.
		if( 1.0f < tweenAlphaValue ){
			ShowControllerParts();
		}
		else if( TargetIsUnit ){
			withStageImage = !withStageImage;
		}
	}
	
	private void GallerySwitchViewButton(){
		
		Common common = SingletonAppMonoBehaviour<Common>.instance;
		// The new layout is applied from the TweenFadeOutIn callback rather than immediately.
		landscape = !landscape;
		common.TweenFadeOutIn( delegate(){
			UpdateControllerPartsTr();
			});
	}
	
	/// <summary>
	/// Rotation for the portrait layout: -90 for LandscapeRight and 90 for any other orientation.
	/// </summary>
	int portrateEulerAngle{ get{
		switch(NativeUtils.GetOrientation()){
		case ScreenOrientation.LandscapeLeft: return 90;
		case ScreenOrientation.LandscapeRight: return -90;
		default: return 90;
		}
	} }
	
	private void UpdateControllerPartsTr(){
		if( landscape ){
			assistDrag.Landscape = true;
			transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
			// The background is 568 by 320 here, and the cell width passed below matches its 568
			// width.
			bgTexture.transform.localScale = new Vector3(568.0f, 320.0f, 1.0f);
			transform.Find( "ImageBase" ).localScale = new Vector3(1.0f,1.0f,1.0f);
			transform.Find( "PartsBase/CloseButton" ).localPosition = new Vector3(200.0f,145.0f,-1.0f);
			transform.Find( "PartsBase/SwitchButton" ).localPosition = new Vector3(207.0f,-132.0f,-1.0f);
			transform.Find( "PartsBase/ChangeBgButton" ).localPosition = new Vector3(160.0f,-132.0f,-1.0f);
			nameLabel.transform.localPosition = new Vector3(-225.0f,-139.0f,-1.0f);
			rightArrowGo.transform.localPosition = new Vector3( 200.0f, 0.0f, -5.0f );
			leftArrowGo.transform.localPosition = new Vector3( -200.0f, 0.0f, -5.0f );
			loadingGo.transform.localPosition = new Vector3( 100.0f, 150.0f, -5.0f );
			StartCoroutine( ChangeCellWidth( 568.0f ) );
		}
		else{
			assistDrag.Landscape = false;
			// The whole gallery is rotated, and assistDrag is given the current orientation along
			// with its Landscape flag.
			transform.eulerAngles = new Vector3(0.0f, 0.0f, portrateEulerAngle);
			assistDrag.orien = NativeUtils.GetOrientation();
			bgTexture.transform.localScale = new Vector3(840.166687f, 473.333344f, 1.0f);
			transform.Find( "ImageBase" ).localScale = new Vector3(1.2f,1.2f,1.0f);
			transform.Find( "PartsBase/CloseButton" ).localPosition = new Vector3(110.0f, 215.0f, -1.0f);
			transform.Find( "PartsBase/SwitchButton" ).localPosition = new Vector3(117.0f, -215.0f, -1.0f);
			transform.Find( "PartsBase/ChangeBgButton" ).localPosition = new Vector3(70.0f, -215.0f, -1.0f);
			nameLabel.transform.localPosition = new Vector3(-143.0f, -216.0f, -1.0f);
			rightArrowGo.transform.localPosition = new Vector3( 130.0f, 0.0f, -5.0f );
			leftArrowGo.transform.localPosition = new Vector3( -130.0f, 0.0f, -5.0f );
			loadingGo.transform.localPosition = new Vector3( 23.0f, 223.0f, -5.0f );
			StartCoroutine( ChangeCellWidth( 320.0f ) );
		}
	}
	/// <summary>
	/// Called on every layout change with the new cell width: 568 in landscape and 320 in portrait.
	/// </summary>
	private IEnumerator ChangeCellWidth( float _val ){
		grid.cellWidth = _val;
		grid.repositionNow = true;
		
		// centeredObjectの場所調整の為GridがreWidthを揃えるフレームまで待つ
		yield return 0;
		centerOnChild.SetCenteredObject( centerOnChild.centeredObject, false, 10000.0f );
	}
	
	private void ChangeBgSelectClick(){
		Common common = SingletonAppMonoBehaviour<Common>.instance;
		// Captured before the selector opens so that the third callback can restore it after
		// previews have changed currentBgId.
		string beforeBgId = currentBgId;
		
		// Each layout has its own selector object; the modal's rotation is reset before Init and
		// Show and, in portrait, turned afterwards to match the gallery.
		if( landscape ){
			selectModal = transform.Find("SelectModal").GetComponent<SelectModal>();
		}else{
			selectModal = transform.Find("SelectModalPortrate").GetComponent<SelectModal>();
		}
		selectModal.transform.eulerAngles = new Vector3(0,0,0);
		selectModal.Init( common.cache.Get("user_bg_options")
			, delegate( Document doc ){
				// First callback: loads the chosen background as a preview, which also updates
				// currentBgId.
				LoadBgImage( doc.s("bg_id") );
			}
			, delegate( Document doc ){
				// Second callback: persists the background now shown, so that the next InitGallery
				// starts with it.
				PlayerPrefs.SetString( "gallery_bg_id", currentBgId );
				ShowControllerParts();
			}
			, delegate( Document doc ){
				// Third callback: reloads the background that was shown before the selector
				// opened.
				LoadBgImage( beforeBgId );
				ShowControllerParts();
			});
		
		selectModal.Show();
		
		// 選択状態に
		foreach( SelectModalRow r in selectModal.rows ){
			// Marks the row of the current background as chosen; the loop stops at the first
			// match.
			if( r.option.s("bg_id") == currentBgId ){
				r.RowClick();
				break;
			}
		}
		
		if( !landscape ){
			selectModal.transform.eulerAngles = new Vector3(0,0,portrateEulerAngle);
		}
	}
}
