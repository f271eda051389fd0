/*
 * Lists the three ways a stream can end: completed, failed or canceled.
 */
namespace ca.talvetec.io.events
{
	public enum StreamCompleteState
	{
		Completed,
		Failed,
		Canceled,
	}
}
