namespace Kayac.Lobi.SDK
{
	/// <summary>
	/// Values are fixed explicitly; errors start at 100.
	/// </summary>
	public enum APIStatusCode
	{
		// 成功
		Success						= 0,
		// 通信系エラー
		NetworkError				= 100,
		// 無効なレスポンス
		ResponseError				= 101,
		// 致命的エラー
		FatalError					= 102
	}
}
