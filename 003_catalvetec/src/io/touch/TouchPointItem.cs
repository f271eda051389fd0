/*
 * Record for one touch contact. Its id and the element where it began are fixed at construction,
 * while the action, positions, distance, size and current element are public fields left for
 * callers to set.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace ca.talvetec.io.touch
{
  public class TouchPointItem
  {
    public int Id { get; private set; }
    public UIElement OriginatingElement { get; private set; }
    public TouchAction Action;
    public Point StartPosition;
    public Point Position;
    public double Distance;
    public Size Size;
    public UIElement CurrentElement;

    public TouchPointItem( int id, UIElement originatingElement )
    {
      Id = id;
      OriginatingElement = originatingElement;
    }
  }
}
