/*
 * Sets vertical placement: top, centre, bottom, or stretched to fill.
 */
namespace ca.talvetec.xna.ui
{
	public enum VerticalAlignment
	{
		Top,
		Centre,
		Bottom,
		Stretch
	}
}
