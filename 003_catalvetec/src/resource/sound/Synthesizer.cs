/*
 * Streams synthesized PCM audio to the Silverlight media pipeline. When the source is opened,
 * OpenMediaAsync fixes the wave format, sizes the sample buffers and opens each track's effect.
 * Each GetSampleAsync call then clears the double buffers, runs every SynthesizerTrack and then
 * every global SoundEffect over them, converts the result to 8- or 16-bit bytes and hands back one
 * buffer-length sample. PlayTime, mStartTime and the buffers are shared state across these calls,
 * and the buffers are sized only at open, so format properties must be set before the media opens.
 * Looping restarts the tracks once all report finished; without it an empty sample ends the
 * stream.
 */
using System.IO;
using System.Collections.Generic;
using System.Windows.Media;

using ca.talvetec.data;

using ca.talvetec.utility;

namespace ca.talvetec.resource.sound {
	/// <summary>
	/// http://archive.gamedev.net/archive/reference/programming/features/SoundSynth/doc/index.html
	/// </summary>
	public class Synthesizer : MediaStreamSource {
		/// <summary>
		/// When true, once every track has finished they are sought back to zero and streaming
		/// continues instead of ending.
		/// </summary>
		public bool Loop;
		/// <summary>
		/// Stream position in seconds; it advances by one buffer's duration per sample and stamps
		/// each sample.
		/// </summary>
		public double PlayTime;

		private Collection<SynthesizerTrack> mTrack;
		private Collection<SoundEffect> mEffect;

		private ca.talvetec.resource.files.WAV.WaveFormat mWaveFormat;
		private MediaStreamDescription mMediaStreamDescription;

		// 8 bit sample = 0 - 255 : 16 bit = 0 - 32767.
		private static byte[] MinShort = new byte[2] { 1, 128 };
		/// <summary>
		/// Together with MinShort, these are the two-byte patterns written in place of a 16-bit
		/// value that falls below -1.0 (MinShort) or above 1.0 (MaxShort).
		/// </summary>
		private static byte[] MaxShort = new byte[2] { 255, 127 };
		/// <summary>
		/// Scratch pair reused for each in-range 16-bit value; it is static, so every instance
		/// shares it.
		/// </summary>
		private static byte[] Result = new byte[2];

		private Dictionary<MediaSampleAttributeKeys, string> mEmptySampleAttributes;

		/// <summary>
		/// Holds the converted bytes of the current sample; it is rewound to zero on every call and
		/// reported from 0 to its position.
		/// </summary>
		private MemoryStream mBuffer;
		/// <summary>
		/// Both buffers are sized to mBufferSize in OpenMediaAsync; tracks and effects read
		/// mInputBuffer and write mOutputBuffer, with values nominally in -1.0..1.0.
		/// </summary>
		private double[] mInputBuffer;
		private double[] mOutputBuffer;
		/// <summary>
		/// Count of values per buffer, i.e. how many values one GetSampleAsync call produces.
		/// </summary>
		private int mBufferSize;
		private double mTimePerSample;
		/// <summary>
		/// PlayTime at which the current loop pass began; tracks are processed at PlayTime -
		/// mStartTime, so each pass starts from zero.
		/// </summary>
		private double mStartTime;

		/// <summary>
		/// Milliseconds of audio the base class buffers; the constructor sets 60, and
		/// OpenMediaAsync sizes the buffers from it.
		/// </summary>
		public int AudioBufferTime {
			get {
				return base.AudioBufferLength;
			}

			set {
				base.AudioBufferLength = value;
			}
		}

		// 1 = mono, 2 = stereo, >2 = multi channel.
		public short NumChannel {
			get {
				return mWaveFormat.NumChannel;
			}
			set {
				mWaveFormat.NumChannel = value;
			}
		}

		// 44100hz, 22050hz, etc.
		public int SamplesPerSecond {
			get {
				return mWaveFormat.SamplesPerSecond;
			}
			set {
				mWaveFormat.SamplesPerSecond = value;
			}
		}

		// bits per sample 8 = 8bit, 16 = 16bit.
		public short BitsPerSample {
			get {
				return mWaveFormat.BitsPerSample;
			}
			set {
				mWaveFormat.BitsPerSample = value;
			}
		}

		public ca.talvetec.resource.files.WAV.WaveFormat WaveFormat {
			get {
				return mWaveFormat;
			}
		}

		public Collection<SynthesizerTrack> Track {
			get {
				return mTrack;
			}
		}

		public Collection<SoundEffect> Effect {
			get {
				return mEffect;
			}
		}

		//-----------------------------

		private string WaveCodec(ca.talvetec.resource.files.WAV.WaveFormat format) {
			// Builds the CodecPrivateData hex string from the WAVEFORMATEX fields in their fixed
			// order. Each field passes through Binary's endian swap, then each short becomes four
			// hex digits and each int eight. A final zero short stands for the extra-size field,
			// giving 36 characters for the 18-byte structure.
			string result = string.Format("{0:X4}", Binary.BinaryToShort(Binary.SwapEndian(Binary.ShortToBinary(format.Format))));
			result += string.Format("{0:X4}", Binary.BinaryToShort(Binary.SwapEndian(Binary.ShortToBinary(format.NumChannel))));
			result += string.Format("{0:X8}", Binary.BinaryToInt(Binary.SwapEndian(Binary.IntToBinary(format.SamplesPerSecond))));
			result += string.Format("{0:X8}", Binary.BinaryToInt(Binary.SwapEndian(Binary.IntToBinary(format.AvgBytesPerSecond))));
			result += string.Format("{0:X4}", Binary.BinaryToShort(Binary.SwapEndian(Binary.ShortToBinary(format.BlockAlign))));
			result += string.Format("{0:X4}", Binary.BinaryToShort(Binary.SwapEndian(Binary.ShortToBinary(format.BitsPerSample))));
			result += string.Format("{0:X4}", Binary.BinaryToShort(Binary.SwapEndian(Binary.ShortToBinary((short)0))));
			return result;
		}

		//-----------------------------

		public Synthesizer() {
			mEmptySampleAttributes = new Dictionary<MediaSampleAttributeKeys, string>();
			mWaveFormat = new ca.talvetec.resource.files.WAV.WaveFormat();
			mBuffer = new MemoryStream();

			mTrack = new Collection<SynthesizerTrack>();
			mEffect = new Collection<SoundEffect>();

			mTimePerSample = 0.0;
			Loop = false;
			PlayTime = 0;

			// default properties
			SamplesPerSecond = 44100;
			NumChannel = 1;
			BitsPerSample = 16;
			// The defaults give 16-bit mono at 44100 samples per second with a 60 ms buffer;
			// change any of them before the media opens.
			base.AudioBufferLength = 60;
		}

		//-----------------------------

		protected override void CloseMedia() {
			// Closes the per-track effects opened in OpenMediaAsync and rewinds PlayTime so that a
			// reopen starts from zero.
			for (int i = 0; i < mTrack.Count; i++) {
				if (mTrack[i].Effect != null)
					mTrack[i].Effect.Close();
			}
			PlayTime = 0.0;
		}

		//-----------------------------

		protected override void GetDiagnosticAsync(MediaStreamSourceDiagnosticKind diagnosticKind) {
			base.ReportGetDiagnosticCompleted(diagnosticKind, 1L);
		}

		//-----------------------------

		protected override void GetSampleAsync(MediaStreamType mediaStreamType) {
			// I need to clear these buffers.
			int i;
			// The previous call's values are still in both buffers, and the first track reads
			// mInputBuffer as its input, so both must be zeroed first.
			for (i = 0; i < mBufferSize; i++) {
				mInputBuffer[i] = 0.0;
				mOutputBuffer[i] = 0.0;
			}

			// process tracks sequentially.
			int j;
			// Tracks run as a chain: the first reads the cleared input, track 1 gets a copy of
			// track 0's output, and from track 2 on SoundMixer.Add combines the previous output
			// with the input before the track runs.
			for (j = 0; j < mTrack.Count; j++) {
				if (j == 1)
					SoundMixer.Copy(mOutputBuffer, mInputBuffer, mBufferSize);
				else if (j > 1)
					SoundMixer.Add(mOutputBuffer, mInputBuffer, mBufferSize);
				mTrack[j].Process(mInputBuffer, mOutputBuffer, mBufferSize, PlayTime - mStartTime);
			}

			// mix all the track channels. if there are multiple tracks and no effects, then mix first track into second track.
			if (mTrack.Count > 1 && mEffect.Count == 0)
				SoundMixer.Add(mInputBuffer, mOutputBuffer, mBufferSize);
			else
				SoundMixer.Add(mOutputBuffer, mInputBuffer, mBufferSize);

			// process effects.
			int k;
			// Global effects run in series: from the second effect on, SoundMixer.Add first
			// combines the previous effect's output with the input.
			for (k = 0; k < mEffect.Count; k++) {
				if (k > 0)
					SoundMixer.Add(mOutputBuffer, mInputBuffer, mBufferSize);
				mEffect[k].Process(mInputBuffer, mOutputBuffer, mBufferSize);
			}

			// de-normalized the sample into output MemoryStream.
			mBuffer.Position = 0;
			int l;
			// 8-bit output writes one byte per value; values beyond -1.0 or 1.0 clip to 0 or 255.
			if (this.BitsPerSample == 8) {
				for (l = 0; l < this.mBufferSize; l++) {
					// normalized waveform is -1.0 to 1.0.
					if (mOutputBuffer[l] < -1.0)
						mBuffer.WriteByte((byte)0);
					else if (mOutputBuffer[l] > 1.0)
						mBuffer.WriteByte((byte)255);
					else
						mBuffer.WriteByte((byte)(127 + (byte)(mOutputBuffer[l] * 127.0)));
				}
			}
			else if (this.BitsPerSample == 16) {
				// 16-bit output writes two bytes per value, low byte first; out-of-range values
				// write MinShort or MaxShort instead.
				for (l = 0; l < this.mBufferSize; l++) {
					if (mOutputBuffer[l] < -1.0) {
						mBuffer.Write(MinShort, 0, 2);
					}
					else if (mOutputBuffer[l] > 1.0) {
						mBuffer.Write(MaxShort, 0, 2);
					}
					else {
						// Scales by 32767 and truncates toward zero; e.g. 0.5 gives 16383, written
						// as bytes 0xFF then 0x3F.
						short sample = (short)(mOutputBuffer[l] * 32767.0);
						Result[0] = (byte)((int)sample & 255);
						Result[1] = (byte)((int)sample >> 8);
						mBuffer.Write(Result, 0, 2);
					}
				}
			}

			// update play time and timestamp.
			double time = PlayTime;
			// The sample is stamped with the time from before this advance, so the first sample
			// sits at zero and each later one is mTimePerSample further on.
			PlayTime += mTimePerSample;

			// Starts true, so an empty track list counts as finished.
			bool isTracksFinished = true;

			// check if all tracks finished and check if we loop.
			int m;
			// Stops at the first unfinished track, so the flag ends true only if every track
			// reports finished.
			for (m = 0; m < mTrack.Count; m++) {
				isTracksFinished = mTrack[m].IsFinished();
				if (!isTracksFinished)
					break;
			}

			// Looping starts a new pass: mStartTime moves to the new PlayTime and every track
			// seeks to zero, while the current buffer is still reported.
			if (isTracksFinished && Loop) {
				mStartTime = PlayTime;
				int o;
				for (o = 0; o < mTrack.Count; o++)
					mTrack[o].Seek(0.0);
			}

			// A sample with a null stream tells the media pipeline the stream has ended. Otherwise
			// the bytes from 0 to mBuffer.Position go out, stamped in 100-nanosecond units.
			if (!Loop && isTracksFinished)
				base.ReportGetSampleCompleted(new MediaStreamSample(this.mMediaStreamDescription, null, 0, 0, 0, this.mEmptySampleAttributes));
			else
				base.ReportGetSampleCompleted(new MediaStreamSample(this.mMediaStreamDescription, mBuffer, 0, mBuffer.Position, (long)(time * 10000000L), this.mEmptySampleAttributes));
		}

		//-----------------------------

		protected override void OpenMediaAsync() {
			// setup format.
			mWaveFormat.Format = 1;
			// Format tag 1 marks uncompressed PCM. BlockAlign is bytes per frame and
			// AvgBytesPerSecond is bytes per second, e.g. 1 channel × 16 bits gives 2, and 44100 ×
			// 2 = 88200.
			mWaveFormat.BlockAlign = (short)(NumChannel * BitsPerSample / 8);
			mWaveFormat.AvgBytesPerSecond = SamplesPerSecond * mWaveFormat.BlockAlign;
			// large buffer for low clock ticks.
			mBufferSize = (int)(mWaveFormat.AvgBytesPerSecond * (AudioBufferLength / 1000.0));
			// mBufferSize takes the byte count of AudioBufferLength milliseconds, rounded up to
			// even, and then serves as the number of values per buffer. With the defaults that is
			// (int)(88200 × 0.06) = 5292 values and a stream capacity of 5292 × 2 = 10584 bytes.
			if ((mBufferSize & 1) == 1)
				mBufferSize++;
			mBuffer.Capacity = mBufferSize * (mWaveFormat.BitsPerSample / 8);

			// input/output sample float buffers.
			mInputBuffer = new double[mBufferSize];
			mOutputBuffer = new double[mBufferSize];

			// buffer.
			Dictionary<MediaStreamAttributeKeys, string> mediaStreamAttributes = new Dictionary<MediaStreamAttributeKeys, string>();
			// description.
			List<MediaStreamDescription> mediaStreamDescription = new List<MediaStreamDescription>();
			// The stream description carries the PCM header as hex; the source reports duration 0
			// and CanSeek false.
			mediaStreamAttributes[MediaStreamAttributeKeys.CodecPrivateData] = this.WaveCodec(this.mWaveFormat);
			mMediaStreamDescription = new MediaStreamDescription(MediaStreamType.Audio, mediaStreamAttributes);
			mediaStreamDescription.Add(mMediaStreamDescription);

			// source details.
			Dictionary<MediaSourceAttributesKeys, string> mediaSourceAttributes = new Dictionary<MediaSourceAttributesKeys, string>();
			mediaSourceAttributes[MediaSourceAttributesKeys.Duration] = "0";
			mediaSourceAttributes[MediaSourceAttributesKeys.CanSeek] = false.ToString();

			// setup effects.
			for (int i = 0; i < mTrack.Count; i++) {
				// Each track's effect receives the final wave format before Open, so it is set up
				// for the rate and sample size in use.
				if (mTrack[i].Effect != null) {
					mTrack[i].Effect.SetWaveFormat(this.mWaveFormat);
					mTrack[i].Effect.Open();
				}
			}

			// work out the time per sample.
			mTimePerSample = (double)mBuffer.Capacity / (double)mWaveFormat.AvgBytesPerSecond;
			// mTimePerSample is the buffer's byte capacity divided by bytes per second; with the
			// defaults, 10584 / 88200 = 0.12 seconds per sample.
			PlayTime = 0.0;
			mStartTime = 0.0;

			base.ReportOpenMediaCompleted(mediaSourceAttributes, mediaStreamDescription);
		}

		//-----------------------------

		protected override void SeekAsync(long seekToTime) {
			// seekToTime is in 100-nanosecond ticks and the integer division keeps whole seconds
			// only, e.g. 25,000,000 ticks gives 2.0. mStartTime resets so tracks are processed at
			// the sought time.
			PlayTime = seekToTime / 10000000L;
			mStartTime = 0.0;
			for (int i = 0; i < mTrack.Count; i++)
				mTrack[i].Seek(PlayTime);
			base.ReportSeekCompleted(seekToTime);
		}

		//-----------------------------

		protected override void SwitchMediaStreamAsync(MediaStreamDescription mediaStreamDescription) {
			base.ReportSwitchMediaStreamCompleted(mediaStreamDescription);
		}
	}
}
