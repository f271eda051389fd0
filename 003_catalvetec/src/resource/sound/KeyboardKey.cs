/*
 * Computes equal-tempered note frequencies from A4 at 440 Hz. Key counts semitones above A, each
 * octave adds twelve, and cents multiply by 2^(cents/1200). Key.C at octave 0 is three semitones
 * up, about 523.25 Hz.
 */
using System;

namespace ca.talvetec.resource.sound
{
  public static class KeyboardKey
  {
    private const double A4 = 440.0;
    public const double Semitone = 1.0594630943592953; //( Math.Pow( 2, 1.0 / 12.0 ) );

    public enum Key
    {
      A,
      Bb,
      B,
      C,
      Db,
      D,
      Eb,
      E,
      F,
      Gb,
      G,
      Ab
    }

    public static double GetFrequency( Key key )
    {
      return GetFrequency( key, 0, 0 );
    }

    public static double GetFrequency( Key key, int octave, int cents )
    {
      return ( A4 * ( Math.Pow( Semitone, octave * 12 + (int)key ) ) ) * ( Math.Pow( 2, cents / 1200.0 ) );
    }
  }
}
