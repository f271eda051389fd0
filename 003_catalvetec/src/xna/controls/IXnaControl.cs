/*
 * An XNA control that is handed the SpriteBatch it draws with.
 */
using Microsoft.Xna.Framework.Graphics;

namespace ca.talvetec.xna.controls
{
	public interface IXnaControl
	{
		void SetRenderer( SpriteBatch spriteBatch );
	}
}
