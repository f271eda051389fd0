/*
 * One touch as a scene sees it in a frame: Pressed on the frame it starts, Moved on every frame it
 * is held, Released on the frame it ends. Points are in back-buffer pixels; Delta is the movement
 * since the previous frame.
 */
using ca.talvetec.math;

namespace ca.talvetec.xna.io
{
	public class XnaTouchPoint
	{
		public enum StateType
		{
			Pressed,
			Moved,
			Released
		}

		public int Id;
		public StateType State;
		public Point StartPoint;
		public Point CurrentPoint;
		public Point Delta;

		public XnaTouchPoint()
		{
			Id = 0;
			State = StateType.Pressed;
			StartPoint = new Point();
			CurrentPoint = new Point();
			Delta = new Point();
		}
	}
}
