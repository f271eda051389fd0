namespace ca.talvetec.resource.sound.midi
{
    /// <summary>
    /// One channel message of MIDI: a status byte (the command in the high four bits, the channel
    /// in the low four) and its two data bytes, 0..127 each. For a note on (0x9n) or note off
    /// (0x8n) the first data byte is the key and the second the velocity.
    /// </summary>
    public class MidiMessage
    {
        public byte Status;

        private byte mDataHigh;
        private byte mDataLow;

        public MidiMessage(byte status, byte dataHigh, byte dataLow)
        {
            Status = status;
            mDataHigh = dataHigh;
            mDataLow = dataLow;
        }

        /// <summary>
        /// The first data byte (for a note, its key).
        /// </summary>
        public byte GetDataHigh()
        {
            return mDataHigh;
        }

        /// <summary>
        /// The second data byte (for a note, its velocity) scaled from 0..127 to 0..1.
        /// </summary>
        public double GetDataLowDouble()
        {
            return mDataLow / 127.0;
        }
    }
}
