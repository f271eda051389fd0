/*
 * Base for note-driven sound effects. ProcessEvent turns MIDI note-on and note-off messages into
 * MidiNote entries, and Process renders every active note through the per-note overload that
 * subclasses override, dropping each note once its time reaches its end time. SetWaveFormat
 * supplies the format and the mTimePerByte value subclasses can read. Suspend discards all notes,
 * which makes IsPlaying false.
 */
using System.Linq;
using System.Collections.Generic;

using ca.talvetec.math.wave;
using static ca.talvetec.resource.files.WAV;
using ca.talvetec.resource.sound.midi;



namespace ca.talvetec.resource.sound
{
    public class SoundEffect
    {
        protected WaveFormat mWaveFormat;
        /// <summary>
        /// Seconds per byte of audio, e.g. 44100 Hz 16-bit stereo has 176400 bytes per second,
        /// giving about 5.67e-6; 0 when no format is set.
        /// </summary>
        protected double mTimePerByte;

        protected List<MidiNote> mNote;

        public ADSR Envelope;
        public bool EnableEnvelope;

        public SoundEffect()
        {
            mNote = new List<MidiNote>();
            Envelope = new ADSR();
            EnableEnvelope = false;
        }

        /// <summary>
        /// Copies only the envelope settings; the new effect starts with no notes and no wave
        /// format.
        /// </summary>
        public SoundEffect(SoundEffect effect)
        {
            mNote = new List<MidiNote>();
            Envelope = new ADSR(effect.Envelope);
            EnableEnvelope = effect.EnableEnvelope;
        }

        public void SetWaveFormat(WaveFormat format)
        {
            mWaveFormat = format;
            if (mWaveFormat != null)
            {
                mTimePerByte = 1.0 / mWaveFormat.AvgBytesPerSecond;
            }
            else
            {
                mTimePerByte = 0;
            }
        }

        public virtual void Open()
        {
        }

        public virtual void Close()
        {
        }

        public virtual void Suspend()
        {
            mNote.Clear();
        }

        public virtual void Resume()
        {
        }

        public virtual void Process(double[] input, double[] output, int size)
        {
            // Each note is rendered with the same two buffers; before the second and each later
            // note SoundMixer combines output and input, and after the loop they are combined once
            // more when more than one note remains.
            for (int iNote = 0; iNote < mNote.Count; iNote++)
            {
                if (iNote == 1)
                {
                    SoundMixer.Copy(output, input, size);
                }
                else if (iNote > 1)
                {
                    SoundMixer.Add(output, input, size);
                }

                Process(input, output, size, mNote[iNote]);

                // Remove the note from the vector when the note ends.
                if (mNote[iNote].EndTime != -1 && mNote[iNote].Time >= mNote[iNote].EndTime)
                {
                    mNote.RemoveAt(iNote);
                    // Step back so the note shifted into this index is not skipped.
                    iNote--;
                }
            }

            if (mNote.Count > 1)
            {
                SoundMixer.Add(input, output, size);
            }
        }

        public virtual void Process(double[] input, double[] output, int size, MidiNote note)
        {
        }

        public virtual void ProcessEvent(MidiMessage message)
        {
            // The high nibble of the status byte is the MIDI command, 0x80 note off and 0x90 note
            // on; the low nibble, the channel, is ignored.
            byte cmd = (byte)(message.Status & 0xF0);
            if (cmd == 0x80)
            {
                byte key = message.GetDataHigh();

                for (int i = 0; i < mNote.Count; i++)
                {
                    // Only the first still-held note with this key is released; EndTime -1 marks a
                    // note with no release yet.
                    if (mNote[i].Key == key && mNote[i].EndTime == -1)
                    {
                        mNote[i].TimeOff = mNote[i].Time;
                        mNote[i].EndTime = mNote[i].Time;

                        if (EnableEnvelope)
                        {
                            // Include release time.
                            mNote[i].EndTime += Envelope.Release;
                        }
                        break;
                    }
                }
            }
            else if (cmd == 0x90)
            {
                MidiNote note = new MidiNote();
                note.Key = message.GetDataHigh();
                note.Velocity = message.GetDataLowDouble();
                mNote.Add(note);
            }
        }

        public virtual bool IsPlaying()
        {
            return (mNote.Count != 0);
        }
    }
}
