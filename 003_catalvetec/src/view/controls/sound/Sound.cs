using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework.Audio;
using ca.talvetec.io;

namespace ca.talvetec.view.controls.sound
{
    public class Sound : ContentPresenter, IDisposable
    {
        #region Static Variables

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register( "Source", typeof( object ), typeof( Sound ), new PropertyMetadata( OnSourceChanged ) );

        #endregion

        #region Variables

        private SoundEffect mSound;
        /// <summary>
        /// The playbacks started by Play, so that Pause and Stop can reach them.
        /// </summary>
        private List<SoundEffectInstance> mInstance = new List<SoundEffectInstance>( );

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value of the <see cref="Source" /> dependency property.
        /// 
        /// This property sets the source of the sound to load.
        /// </summary>
        public object Source
        {
            get { return base.GetValue( SourceProperty ); }
            set { base.SetValue( SourceProperty, value ); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Sound" /> class.
        /// </summary>
        public Sound( )
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the <see cref="Source" /> property changes on a <see cref="Sound" /> instance. This change 
        /// can occur from data-binding or by setting the property directly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">
        /// A <see cref="DependencyPropertyChangedEventArgs" /> object that contains the <see cref="DependencyProperty.Name" />,
        /// old value (<see cref="DependencyPropertyChangedEventArgs.OldValue" />), and new value (<see cref="DependencyPropertyChangedEventArgs.NewValue" />)
        /// for the <see cref="Source" /> object.
        /// </param>
        public static void OnSourceChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            Sound c = (Sound)sender;
            if( e.NewValue == null )
            {
                c.mSound = null;
            }
            else if( e.NewValue is string )
            {
                try
                {
                    c.mSound = SoundEffect.FromStream( StreamLoader.Open( (string)e.NewValue ) );
                }
                catch
                {

                }
            }

            if( e.NewValue is Stream )
            {
                try
                {
                    c.mSound = SoundEffect.FromStream( (Stream)e.NewValue );
                }
                catch
                {

                }
            }
            else if( e.NewValue is Sound )
            {
                c.mSound = ( (Sound)e.NewValue ).mSound;
            }
        }

        /// <summary>
        /// Releases all resources being used by the sound.
        /// </summary>
        public void Dispose( )
        {
            Stop( );
            if( mSound != null )
            {
                try
                {
                    this.mSound.Dispose( );
                }
                catch
                {

                }

                this.mSound = null;
            }
        }

        /// <summary>
        /// Plays the sound. Playbacks held by Pause resume; otherwise a new playback starts, which
        /// may overlap the ones still playing.
        /// </summary>
        public void Play( )
        {
            if( this.mSound != null )
            {
                bool resumed = false;
                for( int i = this.mInstance.Count - 1; i >= 0; i-- )
                {
                    if( this.mInstance[ i ].State == SoundState.Stopped )
                    {
                        this.mInstance[ i ].Dispose( );
                        this.mInstance.RemoveAt( i );
                    }
                    else if( this.mInstance[ i ].State == SoundState.Paused )
                    {
                        this.mInstance[ i ].Resume( );
                        resumed = true;
                    }
                }

                if( !resumed )
                {
                    SoundEffectInstance instance = this.mSound.CreateInstance( );
                    try
                    {
                        // Like SoundEffect.Play, a playback over the platform's limit is dropped
                        // rather than thrown.
                        instance.Play( );
                        this.mInstance.Add( instance );
                    }
                    catch
                    {
                        instance.Dispose( );
                    }
                }
            }
        }

        /// <summary>
        /// Pauses every playback that is playing; Play resumes them.
        /// </summary>
        public void Pause( )
        {
            if( this.mSound != null )
            {
                for( int i = 0; i < this.mInstance.Count; i++ )
                {
                    if( this.mInstance[ i ].State == SoundState.Playing )
                    {
                        this.mInstance[ i ].Pause( );
                    }
                }
            }
        }

        /// <summary>
        /// Stops every playback at once and releases it; the next Play starts from the beginning.
        /// </summary>
        public void Stop( )
        {
            if( this.mSound != null )
            {
                for( int i = 0; i < this.mInstance.Count; i++ )
                {
                    this.mInstance[ i ].Stop( );
                    this.mInstance[ i ].Dispose( );
                }
                this.mInstance.Clear( );
            }
        }

        #endregion
    }
}
