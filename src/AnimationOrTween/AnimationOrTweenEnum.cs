namespace AnimationOrTween
{
	/// <summary>
	/// Tween playback direction.
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// Reverse is -1 and Forward is 1, so the value can act as a playback sign.
		/// </summary>
		Reverse = -1,
		Toggle,
		Forward,
	}

	/// <summary>
	/// Conditions that must be met in order for the Tweeners to be actually disabled.
	/// </summary>
	public enum DisableCondition
	{
		/// <summary>
		/// The values mirror Direction: -1 disables after reverse, 1 after forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward,
	}

	/// <summary>
	/// Conditions that must be met in order for the Tweeners to be enabled.
	/// </summary>
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay,
	}
}
