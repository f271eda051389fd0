/*
 * A note with a key, velocity and times; TimeOff and EndTime start at −1. GetFrequency shifts the
 * key so that 9 is index 0: key 69 becomes base key 0 in octave 0 for KeyboardKey.
 */
using ca.talvetec.math;
namespace ca.talvetec.resource.sound.midi
{
    public class MidiNote
    {
        public byte Key;
        public double Velocity;

        public double Time;
        public double TimeOff;

        public double EndTime;

        public MidiNote()
        {
            Key = 0;
            Velocity = 0;

            Time = 0;
            TimeOff = -1;

            EndTime = -1;
        }

        public double GetFrequency()
        {
            int baseKey = (Key - 9) % 12;
            int octave = ((Key - 9) / 12) - 5;
            return KeyboardKey.GetFrequency((KeyboardKey.Key)baseKey, octave, 0);
        }
    }
}
