/*
 * Turns the touch screen into touch points once a frame. Where no touch panel is connected (a
 * desktop), the mouse stands in for the phone's screen: the left button is the first touch (id 1)
 * and the right button, pressed while the left is held, is a second touch (id 2) at the pointer.
 * While the second touch is down the first one holds still, so dragging moves only the second;
 * when it ends, the first picks up from the pointer without a jump.
 * OnTouch gets the list of touches on every frame that has any; OnTouchEnd follows on the frame
 * the last one is released.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using ca.talvetec.math;

namespace ca.talvetec.xna.io
{
	public class XnaTouch
	{
		public delegate void OnTouchDelegate(object sender, List<XnaTouchPoint> list);
		public delegate void OnTouchEndDelegate(object sender);

		public event OnTouchDelegate OnTouch;
		public event OnTouchEndDelegate OnTouchEnd;

		// Touch panel: where each touch started and where it was on the last frame, by id
		private Dictionary<int, Point> mStartPoint;
		private Dictionary<int, Point> mLastPoint;

		// Mouse: the two touches that are down
		private XnaTouchPoint mFirst;
		private XnaTouchPoint mSecond;

		public XnaTouch()
		{
			mStartPoint = new Dictionary<int, Point>();
			mLastPoint = new Dictionary<int, Point>();
			mFirst = null;
			mSecond = null;
		}

		public void Update()
		{
			List<XnaTouchPoint> list = new List<XnaTouchPoint>();
			bool down;

			if (TouchPanel.GetCapabilities().IsConnected)
			{
				down = ReadTouchPanel(list);
			}
			else
			{
				down = ReadMouse(list);
			}

			if (list.Count > 0)
			{
				if (OnTouch != null)
				{
					OnTouch(this, list);
				}

				if (!down && OnTouchEnd != null)
				{
					OnTouchEnd(this);
				}
			}
		}

		/// <summary>
		/// Adds the panel's touches to list; returns whether any is still down.
		/// </summary>
		private bool ReadTouchPanel(List<XnaTouchPoint> list)
		{
			bool down = false;
			TouchCollection touches = TouchPanel.GetState();

			for (int i = 0; i < touches.Count; i++)
			{
				TouchLocation touch = touches[i];
				if (touch.State == TouchLocationState.Invalid)
					continue;

				Point current = new Point(touch.Position.X, touch.Position.Y);
				Point start, last;
				if (!mStartPoint.TryGetValue(touch.Id, out start))
				{
					start = new Point(current);
					mStartPoint[touch.Id] = start;
				}
				if (!mLastPoint.TryGetValue(touch.Id, out last))
				{
					last = current;
				}

				XnaTouchPoint point = new XnaTouchPoint();
				point.Id = touch.Id;
				point.StartPoint = new Point(start);
				point.CurrentPoint = current;
				point.Delta = new Point(current.x - last.x, current.y - last.y);

				if (touch.State == TouchLocationState.Pressed)
				{
					point.State = XnaTouchPoint.StateType.Pressed;
				}
				else if (touch.State == TouchLocationState.Moved)
				{
					point.State = XnaTouchPoint.StateType.Moved;
				}
				else
				{
					point.State = XnaTouchPoint.StateType.Released;
				}

				if (point.State == XnaTouchPoint.StateType.Released)
				{
					mStartPoint.Remove(touch.Id);
					mLastPoint.Remove(touch.Id);
				}
				else
				{
					mLastPoint[touch.Id] = current;
					down = true;
				}

				list.Add(point);
			}

			return down;
		}

		/// <summary>
		/// Adds the mouse's touches to list; returns whether any is still down.
		/// </summary>
		private bool ReadMouse(List<XnaTouchPoint> list)
		{
			MouseState mouse = Mouse.GetState();
			bool left = mouse.LeftButton == ButtonState.Pressed;
			bool right = mouse.RightButton == ButtonState.Pressed;
			Point pointer = new Point(mouse.X, mouse.Y);

			// The second touch needs the first one held when it starts.
			bool second = right && (mSecond != null || (left && mFirst != null));

			if (left)
			{
				if (mFirst == null)
				{
					mFirst = NewTouch(1, pointer);
				}
				else
				{
					mFirst.State = XnaTouchPoint.StateType.Moved;
					if (mSecond == null)
					{
						MoveTouch(mFirst, pointer);
					}
					else if (!second)
					{
						// The second touch ends: carry on from the pointer.
						mFirst.CurrentPoint = new Point(pointer);
						mFirst.Delta = new Point();
					}
					else
					{
						mFirst.Delta = new Point();
					}
				}
				list.Add(Copy(mFirst));
			}
			else if (mFirst != null)
			{
				mFirst.State = XnaTouchPoint.StateType.Released;
				if (mSecond == null)
				{
					MoveTouch(mFirst, pointer);
				}
				else
				{
					mFirst.Delta = new Point();
				}
				list.Add(Copy(mFirst));
				mFirst = null;
			}

			if (second)
			{
				if (mSecond == null)
				{
					mSecond = NewTouch(2, pointer);
				}
				else
				{
					mSecond.State = XnaTouchPoint.StateType.Moved;
					MoveTouch(mSecond, pointer);
				}
				list.Add(Copy(mSecond));
			}
			else if (mSecond != null)
			{
				mSecond.State = XnaTouchPoint.StateType.Released;
				MoveTouch(mSecond, pointer);
				list.Add(Copy(mSecond));
				mSecond = null;
			}

			return mFirst != null || mSecond != null;
		}

		private static XnaTouchPoint NewTouch(int id, Point pointer)
		{
			XnaTouchPoint touch = new XnaTouchPoint();
			touch.Id = id;
			touch.State = XnaTouchPoint.StateType.Pressed;
			touch.StartPoint = new Point(pointer);
			touch.CurrentPoint = new Point(pointer);
			touch.Delta = new Point();
			return touch;
		}

		private static void MoveTouch(XnaTouchPoint touch, Point pointer)
		{
			touch.Delta = new Point(pointer.x - touch.CurrentPoint.x, pointer.y - touch.CurrentPoint.y);
			touch.CurrentPoint = new Point(pointer);
		}

		/// <summary>
		/// A copy for the listeners, so they can keep it without seeing later frames.
		/// </summary>
		private static XnaTouchPoint Copy(XnaTouchPoint touch)
		{
			XnaTouchPoint point = new XnaTouchPoint();
			point.Id = touch.Id;
			point.State = touch.State;
			point.StartPoint = new Point(touch.StartPoint);
			point.CurrentPoint = new Point(touch.CurrentPoint);
			point.Delta = new Point(touch.Delta);
			return point;
		}
	}
}
