/*
 * Sets horizontal placement: left, centre, right, or stretched to fill.
 */
namespace ca.talvetec.xna.ui
{
	public enum HorizontalAlignment
	{
		Left,
		Centre,
		Right,
		Stretch
	}
}
