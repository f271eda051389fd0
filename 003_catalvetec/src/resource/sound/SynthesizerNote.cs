/*
 * Pairs a MIDI message with a time value in two public fields.
 */
using ca.talvetec.resource.sound.midi;


namespace ca.talvetec.resource.sound
{
    public class SynthesizerNote
    {
        public double Time;
        public MidiMessage Message;
    }
}
