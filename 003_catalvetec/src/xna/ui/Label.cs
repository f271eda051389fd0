/*
 * Text element that edits its own Text from key codes. Backspace deletes the last character, Enter
 * adds a newline only when Multiline is set, and digit and capital-letter codes are appended.
 * Every other key is ignored, and all keys are then passed to the base handler.
 */
using ca.talvetec.math;

namespace ca.talvetec.xna.ui
{
    public class Label : UIElement
    {
        public string Text;
        public bool Multiline;

        public override void KeyDown(int key)
        {
            if (key == 0x08 && Text != null && Text.Length > 0) //Backspace
            {
                Text = Text.Remove(Text.Length - 1);
            }
            else if (key == 0x0d && Multiline) //Enter
            {
                if (Text == null)
                    Text = "\n";
                else
                    Text += "\n";
            }
            else
            {
                // Codes follow ASCII, so 0x35 appends "5" and 0x41 appends "A"; a null Text starts
                // fresh.
                if (key >= 0x30 && key <= 0x39) //0-9
                {
                    if (Text == null)
                        Text = (key - 0x30).ToString();
                    else
                        Text += (key - 0x30).ToString();
                }
                else if (key >= 0x41 && key <= 0x5a) //A-Z
                {
                    if (Text == null)
                        Text = ((char)key).ToString();
                    else
                        Text += ((char)key).ToString();
                }
            }

            base.KeyDown(key);
        }

        public Label()
        {
            Multiline = false;
        }
    }
}
