/*
 * Forwards a tap on this object to the stamp popup, passing the object's name.
 */
using UnityEngine;

public class StampClick : MonoBehaviour
{
	Vector2 m_BeforePosition;

	[SerializeField]
	MessageStampPopup m_StampPopup;

	protected void OnPress(bool _pressed)
	{
		// 押されたとき
		if (_pressed)
		{	
			// Stores where the press began so the release can measure vertical movement.
			m_BeforePosition = UICamera.lastTouchPosition;
		}
		// 離したとき
		else
		{
			// 大幅にスクロールされた場合は、押されたと判定しない
			if (Mathf.Abs((UICamera.lastTouchPosition - m_BeforePosition).y) > 80)
			{
				return;
			}
			m_StampPopup.Click(this.name);
		}

	}
}
