/*
 * A command object that runs against a given event dispatcher.
 */
namespace ca.talvetec.view.mvc
{
	public interface ICommand
	{
		void Execute( EventDispatcher e );
	}
}
