/*
 * A filter test that takes any object and returns a boolean result.
 */
namespace ca.talvetec.view.controls
{
	public interface IDataFilter
	{
		bool Filter( object obj );
	}
}
