/*
 * Shows a scrolling list of user comments, with an input for posting text or stamps.
 * GetMessagesQueue supplies the messages: the shared message stack for the viewer's own profile,
 * or the cached comments of another user. LoadRows turns them into balloon rows keyed by message
 * id in idsMap. Scrolling near either end, reported through OnScrollBarUpdate, triggers further
 * LoadRows calls, while maxCreated_At and minCreated_At track the range already shown so that
 * additions only extend it. The updating flag, set during a row's fade-in, blocks further loads
 * until that fade finishes and loads again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UserMessageParts : AppMonoBehaviour, IPageComponent {
	/// <summary>
	/// With 0.8, loads are triggered when the scroll value is above 0.8 or below 0.2; between these
	/// values LoadRows returns early unless refreshing.
	/// </summary>
	private static float TRIGGER_SCROLL_VALUE = 0.8f;

	public bool isShown;
	public GameObject backgroundMaskGo;
	public GameObject baloonGo;
	public GameObject baloonYellowGo;
	public GameObject baloonNoImageGo;
	public string userId;
	public UIDraggablePanel draggablePanel;
	public UITable grid;
	public float beforeY;
	public UIInput input;
	private UIPanel listBasePanel;
	private float scrollValue;
	public Modal modal;
	public UILabel alertLabel;
	public UILabel titleLabel;
	public Queue<Message> queue;
	private int maxCreated_At;
	/// <summary>
	/// Starts at int.MaxValue so the first message shown sets it; RemoveListRows restores both
	/// bounds.
	/// </summary>
	private int minCreated_At = int.MaxValue;
	public Dictionary<string, GameObject> idsMap = new Dictionary<string, GameObject>();
	private Vector3 originalPanelPos;
	private bool updating;

	public void OnShow() {
		SingletonAppMonoBehaviour<Common>.instance.message.CheckCoroutines();
		queue = new Queue<Message>();
		draggablePanel.verticalScrollBar.onScrollBarUpdate = OnScrollBarUpdate;
		LoadRows(true);
		backgroundMaskGo.SetActive(true);
		input.defaultText = string.Format(Localization.instance.Get("COMMON_INFO_INPUT_MESSAGE"), 110);
		isShown = true;
	}

	protected Queue<Message> GetMessagesQueue() {
		// The own profile is matched by UUID or by the cached user id. In that case queue is taken
		// from the shared stack only when the stack has a user_comment entry; otherwise queue
		// keeps its current contents.
		if(UserInfo.Instance.UUID == userId || userId == SingletonAppMonoBehaviour<Common>.instance.cache.Get("user").s("id")) {
			if(SingletonAppMonoBehaviour<Common>.instance.message.messages.ContainsKey("user_comment")) {
				queue = SingletonAppMonoBehaviour<Common>.instance.message.messages["user_comment"];
			}
			titleLabel.text = Localization.instance.Get("C_USERMESSAGEPARTS_TITLE_USER_MESSAGE_TO_ME");
		} else {
			queue = new Queue<Message>();
			Document comments = SingletonAppMonoBehaviour<Common>.instance.cache.Get("temp_user_comments");	
			Document user = SingletonAppMonoBehaviour<Common>.instance.cache.Get("temp_user");
			foreach(var item in comments.docList) {
				var message = new Message("user_comment", item);
				// Private comments are listed only for their own author.
				if(message.isPrivate && ! message.IsMine()) {
					continue;
				}
				queue.Enqueue(message);
			}
			if(userId == user.s("id")) {
				titleLabel.text = string.Format(Localization.instance.Get("C_USERMESSAGEPARTS_TITLE_USER_MESSAGE_OTHER"), user.s("name"));
			}
		}
		return queue;
	}

	public void UpdateDisplay(bool _addition=false) {
		if(!_addition) {
			RemoveListRows();
		}
		LoadRows(_addition);
		if(!_addition) {
			draggablePanel.ResetPosition();
		}
	}

	private GameObject InitializeMessage(Message _message) {
		GameObject baloon = baloonNoImageGo;

		if(_message.IsMine()) {
			baloon = baloonYellowGo;
		} else if (_message.unitId != string.Empty) {
			baloon = baloonGo;
		} else {
			baloon = baloonNoImageGo;
		}

		var obj = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(baloon);
		obj.transform.parent = grid.transform;
		// Subtracting from int.MaxValue gives newer messages smaller names, e.g. createdAt 1000
		// gives 2147482647; D4 only pads values shorter than four digits.
		obj.name = string.Format("{0:D4}", int.MaxValue - _message.createdAt);

		var messageRow = obj.GetComponent<MessageRow>();
		messageRow.linkable = true;
		messageRow.common = SingletonAppMonoBehaviour<Common>.instance;
		messageRow.SetMessage(_message);
		var scale = obj.transform.localPosition;
		scale.z = 0;
		obj.transform.localPosition =scale;

		maxCreated_At = Mathf.Max(maxCreated_At, _message.createdAt);
		minCreated_At = Mathf.Min(minCreated_At, _message.createdAt);

		obj.transform.localScale = new Vector3(1f,1f,1f);

		return obj;
	}

	private void SetFadeIn(GameObject _obj) {
		_obj.GetComponent<UIPanel>().alpha = 0f;
		updating = true;
		// Each finished fade clears updating and loads again, so rows keep arriving while the
		// scroll stays near an edge.
		TweenAlpha.Begin(_obj, 0.1f, 1f).onFinished = (_) => {
			updating = false;
			LoadRows();
		};
	}

	public void LoadRows(bool _refresh = false) {
		if(_refresh) {
			RemoveListRows();
		}

		// もし、動的にRowを生成中の場合は処理を停止
		// 上部スクロール実行時の新規オブジェクト生成によるスクロール位置移動対策
		if(updating) {
			return;
		}

		// 上下中央位置の場合は処理を停止
		if(!_refresh && scrollValue > 1f-TRIGGER_SCROLL_VALUE && scrollValue < TRIGGER_SCROLL_VALUE ) {
			return;
		}

		var queue = GetMessagesQueue();
		if(queue.Count <= 0) {
			Debug.Log("no message");
			return;
		}
		var isDescending = false;
		IEnumerable<Message> list = queue;
		// Past the middle of the scroll, or when refreshing, the queue is walked in reverse and
		// treated as descending.
		if(scrollValue > 0.5f || _refresh) {
			list = queue.Reverse();
			isDescending = true;
		}

		foreach(var message in list) {
			var key = message.id;

			// 上部のアイテムはスクロールの際にゲーム上でちらつく(気になる)ため。
			var firstAddition = scrollValue < 0.1f;

			// リフレッシュでない場合、新規オブジェクト用のメッセージを選択する
			if(!_refresh) {
				// 上部スクロールの場合で、IDの最大値よりも大きい場合は処理をスキップして下方の要素のみの取得を行う
				if(isDescending && message.createdAt > maxCreated_At) {
					continue;
				} else
				// 下部スクロールの場合で、IDの最小値よりも小さい場合は処理をスキップして上方の要素のみの取得を行う
				if(!isDescending && message.createdAt < minCreated_At) {
					continue;
				}
			}

			// An id already shown is only updated in place, so a message never gets a second row.
			if(!idsMap.ContainsKey(key)) {
				var obj = InitializeMessage(message);
				idsMap.Add(key, obj);

				//リフレッシュ時はフェードインさせるとちらついてわかりづらい
				if(!_refresh) {
					SetFadeIn(obj);
				}
	
				if(!_refresh) {
					// Rows added while walking ascending are treated as landing above the view, so
					// the panel is moved by 80 units to compensate. Near the very top (scroll
					// below 0.1), it then springs to its existing spring target, or else back to
					// its position before the move.
					if(!isDescending) {
						draggablePanel.DisableSpring();
						Vector3 beforeTargetPos = new Vector3(0f, 80f, 0f);
						draggablePanel.MoveRelative(beforeTargetPos);
						if(firstAddition) {
							var targetPos = draggablePanel.transform.localPosition -  beforeTargetPos;
							var spring = draggablePanel.GetComponent<SpringPanel>();
							if(spring != null) {
								targetPos = spring.target;
							}

							SpringPanel.Begin(draggablePanel.gameObject, targetPos, 13f);
						}
					}
				}

				// The pass stops once more than 10 rows exist, i.e. at the 11th; only adding a row
				// can trigger this.
				if(idsMap.Keys.Count > 10) {
					break;
				}
			}else {
				var obj = idsMap[key];
				var messageRow = obj.GetComponent<MessageRow>();
				messageRow.linkable = true;
				messageRow.SetMessage(message);
			}
		}

		grid.Reposition();

		if(_refresh) {
			draggablePanel.SetDragAmount(0,0,false);
			// The reset is deferred by one frame, after the drag amount is zeroed and the grid
			// repositioned.
			StartCoroutine("ResetPositionDelay");
		}
	}

	private IEnumerator ResetPositionDelay(){
		yield return 0;
		draggablePanel.ResetPosition();
	}

	public void RemoveListRows() {
		foreach(Transform child in grid.transform) {
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
		}
		// Clearing idsMap and the bounds makes the next LoadRows treat every message as new.
		idsMap = new Dictionary<string, GameObject>();
		maxCreated_At = 0;
		minCreated_At = int.MaxValue;
		updating = false;
	}

	private void SubmitButtonClick() {
		if(input.text == string.Empty) {
			var modal = SingletonAppMonoBehaviour<Common>.instance.modal;
			modal.Init(Localization.instance.Get("COMMON_TITLE_ERR"), true);
			modal.SetBody(Localization.instance.Get("COMMON_INFO_INPUT_MESSAGE_EMPTY_VERIFY"));
			modal.ShowOkModal();
			return;
		}
		var modal2 = this.modal;
		modal2.Init(Localization.instance.Get("COMMON_TITLE_CONTRIBUTE_CONF"), true);
		modal2.SetBody(input.text);
		var url = "/comments/create?";
		// The text is URL-escaped. The URL is handed to the confirmation modal, whose callback
		// clears the input, refreshes the message stack and appends new rows.
		url += string.Format("message_type_id={0}&text={1}&user_id={2}", 
		                              "user_comment", WWW.EscapeURL(input.text), userId);
		modal2.SetCallback(url, (_json) => {
			modal2.Hide();
			input.text = string.Empty;
			//メッセージ一覧更新
			SingletonAppMonoBehaviour<Common>.instance.message.UpdateMessageStack();	//追加予定メッセージのスタックを更新する
			UpdateDisplay(true);
		});
		modal2.ShowYesNoModal();
	}

	private void OnScrollBarUpdate(UIScrollBar sb) {
		scrollValue = sb.scrollValue;

		// trigger_value以上の時に新しいアイテムを取得する
		if(sb.scrollValue > TRIGGER_SCROLL_VALUE ||
		   sb.scrollValue < 1f - TRIGGER_SCROLL_VALUE) {
			LoadRows();
		}
	}

	private void CloseButtonClick() {
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo, () => {
			isShown = false;
			Destroy(this.gameObject);
		});
	}

	private void ShowStamp() {
		List<string> list = SingletonAppMonoBehaviour<Common>.instance.cache.Get("message_stamps").strs("line1");
		MessageStampPopup.Init(list, (n) => {
			SendStamp(n);
		});
	}

	protected virtual void SendStamp(string n) {
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
		// The stamp name comes from the line1 list of the message_stamps cache, as chosen in the
		// popup.
		var url = string.Format("/comments/stamp?message_type_id={0}&stamp={1}&user_id={2}", "user_comment", n, userId);

		JSONRequester.GetFromServer(Setting.getBaseURL() + url, (JSONObject a) => {
			var result = SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(a);
			UpdateDisplay(true);
			SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
		});
	}
}
