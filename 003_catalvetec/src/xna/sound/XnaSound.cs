/*
 * Wraps an XNA SoundEffect in one of two modes. A wrapper built from a stream or a SoundEffect
 * plays the shared sound fire-and-forget, and its CreateInstance hands out wrappers around single
 * SoundEffectInstance objects. Only those instance wrappers support pause, resume, stop and
 * looping. A static counter shared by all wrappers caps how many instances exist at once.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Audio;

namespace ca.talvetec.xna.sound
{
    public class XnaSound : IDisposable
    {
        /// <summary>
        /// The cap is checked by CreateInstance; lowering it below the live count only blocks new
        /// instances until enough are disposed.
        /// </summary>
        private static int mMaxInstance = 16;
        private static int mNumInstance = 0;

        private SoundEffect mSound = null;
        private SoundEffectInstance mSoundInstance = null;
        private bool mIsPaused = false;

        public XnaSound( Stream stream )
        {
            try
            {
                // A load failure is swallowed and leaves mSound null, so Play then does nothing
                // and CreateInstance returns null.
                mSound = SoundEffect.FromStream( stream );
            }
            catch
            {
            }
        }

        public XnaSound( SoundEffect sound )
        {
            mSound = sound;
        }

        protected XnaSound( SoundEffectInstance sound )
        {
            mSoundInstance = sound;
            mIsPaused = false;
        }

        public void Dispose()
        {
            try
            {
                if ( mSound != null )
                {
                    mSound.Dispose();
                }
                else if ( mSoundInstance != null )
                {
                    // Only instance wrappers release a slot; the fields are nulled afterwards, so
                    // a second Dispose neither disposes again nor decrements again.
                    mNumInstance--;
                    mSoundInstance.Dispose();
                }
            }
            catch
            {
            }
            mSound = null;
            mSoundInstance = null;
        }

        public void Play()
        {
            if ( mSound != null )
            {
                mSound.Play();
            }
            else if ( mSoundInstance != null )
            {
                // After Pause, Play resumes from the paused position instead of starting over.
                if ( mIsPaused )
                {
                    mSoundInstance.Resume();
                    mIsPaused = false;
                }
                else
                {
                    mSoundInstance.Play();
                }
            }
        }

        public void Pause()
        {
            if ( mSoundInstance != null )
            {
                mSoundInstance.Pause();
                mIsPaused = true;
            }
        }

        public void Stop()
        {
            if ( mSoundInstance != null )
            {
                mSoundInstance.Stop();
                mIsPaused = false;
            }
        }

        public bool IsLoop()
        {
            if ( mSoundInstance == null )
            {
                return false;
            }
            return mSoundInstance.IsLooped;
        }

        public void SetLoop( bool loop )
        {
            if ( mSoundInstance != null )
            {
                mSoundInstance.IsLooped = loop;
            }
        }

        public XnaSound CreateInstance()
        {
            // Returns null on an instance wrapper or when mMaxInstance instances are live; with
            // the default of 16, the seventeenth call fails until one is disposed.
            if ( mSound != null && mNumInstance < mMaxInstance )
            {
                mNumInstance++;
                return new XnaSound( mSound.CreateInstance() );
            }
            return null;
        }
        
        public static int GetMaxInstance()
        {
            return mMaxInstance;
        }

        public static void SetMaxInstance( int maxInstance )
        {
            mMaxInstance = maxInstance;
        }

        public static double GetVolume()
        {
            return SoundEffect.MasterVolume;
        }

        public static void SetVolume( double volume )
        {
            // Sets the master volume for all sound effects, not just this one.
            SoundEffect.MasterVolume = (float)volume;
        }
    }
};
