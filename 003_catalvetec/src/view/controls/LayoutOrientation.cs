/*
 * Gives the layout direction: horizontal, vertical or both of them.
 */
namespace ca.talvetec.view.controls
{
	public enum LayoutOrientation
	{
		Horizontal,
		Vertical,
		Both,
	}
}
