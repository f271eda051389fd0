/*
 * The control of the deprecated button-set loader: a button with a sprite of state frames and a
 * text. It keeps that loader's type and is drawn and clicked as XnaButton is.
 */
namespace ca.talvetec.xna.controls
{
    public class XnaButtonSet : XnaButton
    {
    }
}
