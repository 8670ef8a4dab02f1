// uniSWF stand-in: pumpkin.events (the event a frame script is handed, and the event names).
namespace pumpkin.events
{
	public class CEvent
	{
		public object target;

		public CEvent(object _target)
		{
			target = _target;
		}
	}

	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";

		public MouseEvent(object _target) : base(_target)
		{
		}
	}

	public class EventDispatcher
	{
		// Nothing here adds event listeners (no input reaches the clips), so there is nothing to remove.
		public void removeAllEventListeners(string _type)
		{
		}
	}
}
