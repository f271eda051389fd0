/*
 * Music through MonoGame's Song and MediaPlayer. MediaPlayer is one player for the whole game, so
 * every XnaMedia shares it: a second XnaMedia for the same Source sees the music as playing
 * (IsPlaying), so a scene that checks it first does not restart it. Source is a path relative to
 * the application's folder (an absolute path is used as it is); on desktop the file must be Ogg
 * Vorbis.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework.Media;

namespace ca.talvetec.xna
{
	public class XnaMedia
	{
		/// <summary>
		/// The song in the shared player and the source it was loaded from.
		/// </summary>
		private static Song sSong;
		private static string sSource;

		public string Source;
		public bool Loop;

		public XnaMedia()
		{
			Source = null;
			Loop = false;
		}

		/// <summary>
		/// Plays Source from the start in the shared player, loading it if the player holds
		/// another song.
		/// </summary>
		public void Play()
		{
			if (Source == null)
				return;

			if (sSong == null || sSource != Source)
			{
				Song previous = sSong;

				string path = Path.Combine(AppContext.BaseDirectory, Source);
				sSong = Song.FromUri(Source, new Uri(path));
				sSource = Source;

				if (previous != null)
				{
					MediaPlayer.Stop();
					previous.Dispose();
				}
			}

			MediaPlayer.IsRepeating = Loop;
			MediaPlayer.Play(sSong);
		}

		/// <summary>
		/// Stops the player if it is playing this Source.
		/// </summary>
		public void Stop()
		{
			if (IsPlaying())
			{
				MediaPlayer.Stop();
			}
		}

		public bool IsPlaying()
		{
			return sSong != null && sSource == Source && MediaPlayer.State == MediaState.Playing;
		}
	}
}
