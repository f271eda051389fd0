/*
 * Gets a command for the event name from Controller and, if one is returned, executes it with this
 * dispatcher.
 */
namespace ca.talvetec.view.mvc {
	public class EventDispatcher {
		public string EventName { get; private set; }
		public EventDispatcher(string eventName) : base() {
			EventName = eventName;
		}

		public void Dispatch() {
			ICommand _cmd = (ICommand)Controller<string>.CreateInstance(EventName);
			if(_cmd != null)
				_cmd.Execute(this);
		}
	}
}
