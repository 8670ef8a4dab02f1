using UnityEngine;

// クエストのチュートリアル: where the cursor points for each of the five controller panels.
public partial class TutorialQuest
{
	// Panel width and the x of the first panel's middle, in the cursor's screen space (960x640,
	// origin at the centre): the five panels sit side by side along the bottom of the screen.
	private const float PANEL_WIDTH = 120f;
	private const float FIRST_PANEL_X = -240f;

	/// <summary>
	/// For panel _num (0..4, left to right) the cursor points down at the panel's middle from
	/// above, and the touch area covers the panel.
	/// </summary>
	private void SetPanelVector(int _num, ref Vector2 _cursorPosition, ref Vector2 _touchPanelPosition, ref Vector2 _touchPanelScale)
	{
		float _x = FIRST_PANEL_X + PANEL_WIDTH * _num;
		_cursorPosition = new Vector2(_x, -170f);
		_touchPanelPosition = new Vector2(_x, -245f);
		_touchPanelScale = new Vector2(PANEL_WIDTH - 10f, 130f);
	}
}
