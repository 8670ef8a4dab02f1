// Device stand-in: Unity's built-in full-screen movie player; no movie is shown here, the call is logged.
namespace UnityEngine
{
	public enum iPhoneMovieControlMode
	{
		CancelOnTouch,
	}

	public class iPhoneUtils
	{
		public static void PlayMovie(string _path, Color _bgColor, iPhoneMovieControlMode _controlMode)
		{
			Debug.Log("iPhoneUtils.PlayMovie " + _path + ": no movie player here");
		}
	}
}
