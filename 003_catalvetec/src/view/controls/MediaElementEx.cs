/*
 * Wraps a MediaElement in a Canvas to add three things: a string Source that loads through a
 * stream or a URI, looping at the end, and playback from a given time. Changing Source opens a
 * stream with StreamLoader and hands it to the player. It falls back to a URI when no stream is
 * returned or the player rejects the stream. Play(time) stores a start time that is applied at
 * once if the player is already playing, else once it reports Playing. On MediaEnded the player
 * either rewinds and replays or closes the stream. The remaining properties pass straight through
 * to the inner MediaElement.
 */
namespace ca.talvetec.view.controls {
using System;
using System.Windows;
using System.Windows.Controls;

using System.IO;
using System.Windows.Media;

using ca.talvetec.io;

	public class MediaElementEx : Canvas {
		public MediaElement Media {
			get;
			protected set;
		}
		
		public string Source {
			get { return(string)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source",
                    typeof(string),
                    typeof(MediaElementEx),
                    new PropertyMetadata(OnSourceChange));	
		
		/// <summary>
		/// Stream currently given to the player; it is closed when Source changes or when playback
		/// ends without looping.
		/// </summary>
		Stream mResource;
		public static void OnSourceChange(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			MediaElementEx element = (MediaElementEx)sender;
			// Releases the previous stream before the next one is opened.
			if(element.mResource != null)
				element.mResource.Close();
			
			element.mResource = StreamLoader.Open((string)e.NewValue);
			if(element.mResource != null) {
				try {
					element.Media.SetSource(element.mResource);
				}
				catch {
					// When the player rejects the stream, the stream is closed and the string is
					// retried as a relative or absolute URI; errors here are ignored.
					try {
						element.mResource.Close();
						element.Media.Source = new Uri((string)e.NewValue, UriKind.RelativeOrAbsolute);
					}
					catch {
					}
				}
			}
			else {
				try {
					element.Media.Source = new Uri((string)e.NewValue, UriKind.RelativeOrAbsolute);
				}
				catch {
				}
			}
		}

		public bool Loop {
			get { return(bool)GetValue(LoopProperty); }
			set { SetValue(LoopProperty, value); }
		}

        public static readonly DependencyProperty LoopProperty = DependencyProperty.Register("Loop",
                    typeof(bool),
                    typeof(MediaElementEx),
					new PropertyMetadata(new PropertyChangedCallback(OnLoopChange)));					
		public static void OnLoopChange(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			MediaElementEx element = (MediaElementEx)sender;
		}
		
		
		
		/// <summary>
		/// Seconds to seek to when playback starts; zero means no seek.
		/// </summary>
		double mStartTime;
		public MediaElementEx() {
			Media = new MediaElement();
			Loop = false;
			mStartTime = 0.0f;
			
			// Added as a child so the player is part of the visual tree.
			Children.Add(Media);
			
			Media.CurrentStateChanged += new RoutedEventHandler(OnMediaCurrentStateChanged);
			Media.MediaEnded += OnMediaEnded;
		}
		
		
		void OnMediaCurrentStateChanged(object sender, RoutedEventArgs e) {
			MediaElement media = (MediaElement)sender;	
			// The seek waits until the player is Playing and is then cleared, so a later resume
			// after Pause does not jump back.
			if(media.CurrentState == MediaElementState.Playing && mStartTime != 0.0f) {
				media.Position = TimeSpan.FromSeconds(mStartTime);
				mStartTime = 0.0f;
			}
		}

		void OnMediaEnded(object sender, RoutedEventArgs e) {
			if(Loop == true) {
				// Looping rewinds to the start and plays again.
				Media.Position = TimeSpan.FromMilliseconds(0.0f);
				Media.Play();
			}
			else {
				if(mResource != null) {
					mResource.Close();
					mResource = null;
				}
			}
		}
		
		
		
		// Media properties - match for easy plug and play
		public bool AutoPlay {
			get { return Media.AutoPlay; }
			set { Media.AutoPlay = value; }
		}
		
		public double Balance {
			get { return Media.Balance; }
			set { Media.Balance = value; }
		}
		
		public TimeSpan BufferingTime {
			get { return Media.BufferingTime; }
			set { Media.BufferingTime = value; }
		}
		
		public bool IsMuted {
			get { return Media.IsMuted; }
			set { Media.IsMuted = value; }
		}
		
		public TimeSpan Position {
			get { return Media.Position; }
			set { Media.Position = value; }
		}
		
		public double Volume {
			get { return Media.Volume; }
			set { Media.Volume = value; }
		}
		
		
		
		
		public void SetSource(MediaStreamSource source) {
			try {
				// Any exception from SetSource is swallowed.
				Media.SetSource(source);
			}
			catch {
			}
		}
		
		public void Play() {
			// Passes zero, so no seek is made and playback continues from the current position,
			// which resumes after a Pause.
			Play(0.0f);
		}
		
		public void Play(double time) {
			mStartTime = time;
			Media.Play();
			// Already playing: no state change follows, so the seek is made here.
			if(Media.CurrentState == MediaElementState.Playing)
				OnMediaCurrentStateChanged(Media, null);
		}
		
		public void Pause() {
			Media.Pause();
		}
		
		public void Stop() {
			Media.Stop();
		}
	}
}
