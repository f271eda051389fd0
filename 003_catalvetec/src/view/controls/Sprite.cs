/*
 * Shows one frame of a sprite sheet at a time. The whole image is an ImageBrush background drawn
 * at native size from the top-left, and a TranslateTransform shifts it so the chosen frame sits at
 * the origin while the canvas is resized to that frame. Setting Source to a path loads an XML
 * description through StreamLoader, then the image it names; the frame and animation lists are
 * built from the XML children and OnLoad fires. Setting Source to another Sprite shares that
 * sprite's lists instead. A DispatcherTimer drives OnTimer, which steps through either every frame
 * or the current animation's frame indices. Drawing needs Background.Transform, which exists only
 * after an image has arrived or been copied.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ca.talvetec.io;
using ca.talvetec.io.events;
using ca.talvetec.xml;

namespace ca.talvetec.view.controls
{
    public class Sprite : Canvas
    {
		public delegate void OnLoadDelegate(object sender);
		public delegate void OnFailDelegate(object sender, string path, Exception e);
		public delegate void	OnAnimationEndDelegate(object sender, string animation);
		       
        /// <summary>
        /// These fields back the three public events and are invoked directly when raising them.
        /// </summary>
        OnLoadDelegate onLoad;
        OnFailDelegate onFail;
        OnAnimationEndDelegate onEnd;
        // onLoad event
        public event OnLoadDelegate OnLoad
        { 
            add { onLoad += value; }
            remove { if (onLoad != null) onLoad -= value;  }
        }

        // onFail event
        public event OnFailDelegate OnFail
        { 
            add { onFail += value; }
            remove { if (onFail != null) onFail -= value;  }
        }

        // onAnimationEnd event
        public event OnAnimationEndDelegate OnAnimationEnd
        { 
            add { onEnd += value; }
            remove { if (onEnd != null) onEnd -= value;  }
        }

		// Source property
		public object Source
		{
			get { return GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		// Framework property
		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(object), typeof(Sprite), new PropertyMetadata(new PropertyChangedCallback(OnSourceChange)));        
        /// <summary>
        /// A string clears this sprite's state and starts an asynchronous load; a Sprite is copied
        /// synchronously. Any other value changes nothing.
        /// </summary>
        public static void OnSourceChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sprite sprite = sender as Sprite;
            if (e.NewValue is string)
            {
                string source = (string)e.NewValue;
                sprite.Stop();
                // The lists are cleared in place, so a sprite that shares them through a Sprite
                // Source sees them emptied too.
                sprite.mFrame.Clear();
                sprite.mAnimation.Clear();
                sprite.mCurrentAnimation = null;
                StreamLoader loader = new StreamLoader();
                loader.OnComplete += sprite.OnXmlCompleted;
                loader.Load(source);
            }
            else if (e.NewValue is Sprite)
            {
                Sprite newSprite = e.NewValue as Sprite;
                if (newSprite.Background != null)
                {
                    // A new brush over the same image, with its own transform, lets this sprite
                    // show a different frame from the one it was copied from.
                    ImageBrush brush = new ImageBrush();
                    brush.ImageSource = ((ImageBrush)newSprite.Background).ImageSource;
                    brush.AlignmentX = System.Windows.Media.AlignmentX.Left;
                    brush.AlignmentY = System.Windows.Media.AlignmentY.Top;
                    brush.Stretch = System.Windows.Media.Stretch.None;
                    sprite.Background = brush;
                    sprite.Background.Transform = new TranslateTransform();
                }
                // The frame and animation lists are shared by reference, not copied, so frames
                // added later to either sprite appear in both.
                sprite.mFrame = newSprite.mFrame;
                sprite.mAnimation = newSprite.mAnimation;
                sprite.mCurrentAnimation = null;
                sprite.mCurrentFrame = 0;
                // Goes through the timer-interval round trip described at FrameRate.
                sprite.FrameRate = newSprite.FrameRate;
                sprite.Loop = newSprite.Loop;
                sprite.HorizontalAlignment = newSprite.HorizontalAlignment;
                sprite.VerticalAlignment = newSprite.VerticalAlignment;
                if (sprite.onLoad != null)
                    sprite.onLoad(sprite);
            }
        }

		// when animation data xml arrives
		void OnXmlCompleted(object sender, StreamCompleteEventArgs e)
		{
			((StreamLoader)sender).OnComplete -= OnXmlCompleted;
			// The sender cast relies on StreamLoader forwarding HTTP results with itself as
			// sender.
			if (e.State == StreamCompleteState.Completed)
			{
				Stream stream = e.Stream;
				StreamReader reader = new StreamReader(stream);
                string str = reader.ReadToEnd();
                stream.Close();

                // If the text does not yield an XML node, neither OnLoad nor OnFail is raised.
                mXml = Xml.Load(str);
                if (mXml != null)
                {
                    // A missing or zero fps leaves the timer interval unchanged, because the
                    // FrameRate setter ignores 0.
                    FrameRate = mXml.GetAttributeValueInt("fps", 0);
                    string file = mXml.GetAttributeValue("file");
                    // Without a file attribute no image is loaded and OnLoad never fires.
                    if (file.Length > 0)
                    {
                        StreamLoader loader = new StreamLoader();
                        loader.OnComplete += this.OnImageCompleted;
                        loader.Load(file);
                    }
                }
			}
			else
			{
                if (onFail != null)
					onFail(this, e.Path, e.Error);
			}
		}

        // when image file arrives
        void OnImageCompleted(object sender, StreamCompleteEventArgs e)
        {
			((StreamLoader)sender).OnComplete -= this.OnImageCompleted;
			if (e.State == StreamCompleteState.Completed)
			{
				BitmapImage bmp = new BitmapImage();
				// The bitmap is set from the stream before the stream is closed.
				bmp.SetSource(e.Stream);
                e.Stream.Close();

				ImageBrush brush = new ImageBrush();
				brush.ImageSource = bmp;
				brush.AlignmentX = System.Windows.Media.AlignmentX.Left;
				brush.AlignmentY = System.Windows.Media.AlignmentY.Top;
				brush.Stretch = System.Windows.Media.Stretch.None;

				Background = brush;
                Background.Transform = new TranslateTransform();

                // store all frames and animations
                for (int i = 0; i < mXml.NumChildren; i++)
                {
                    XmlNode child = mXml.GetChild(i);
                    if (child.Name == "frame")
                    {
                        string name = child.GetAttributeValue("name");
                        int x = child.GetAttributeValueInt("x", 0);
                        int y = child.GetAttributeValueInt("y", 0);
                        int w = child.GetAttributeValueInt("w",0);
                        // A width or height of 0 or missing means the whole bitmap in that
                        // direction.
                        if (w == 0) w = bmp.PixelWidth;
                        int h = child.GetAttributeValueInt("h",0);
                        if (h == 0) h = bmp.PixelHeight;

                        string array = child.GetAttributeValue("array");
                        string[] arr = array.Split(',');
                        // An array of "nX,nY" cuts a grid of nX columns and nY rows from the
                        // top-left, row by row, as unnamed frames, ignoring x, y and name. "4,2"
                        // with 32-pixel cells adds 8 frames at (0,0), (32,0), (64,0), (96,0),
                        // (0,32) and so on.
                        if (arr.Length == 2)
                        {
                            int nX = Convert.ToInt32(arr[0],CultureInfo.InvariantCulture);
                            int nY = Convert.ToInt32(arr[1],CultureInfo.InvariantCulture);
                            for (int j = 0; j < nY; j++)
                            {
                                int yy = j*h;
                                for (int k = 0; k < nX; k++)
                                {
                                    AddFrame(null, k * w, yy, w, h);
                                }
                            }
                        }
                        else
                        {
                            AddFrame(name, x, y, w, h);
                        }
                    }
                    else if (child.Name == "animation")
                    {
                        string frames = child.GetAttributeValue("frames");
                        // An animation with an empty frames list is skipped.
                        if (frames.Length > 0)
                        {
                            SpriteAnimation anim = new SpriteAnimation();
                            anim.Name = child.GetAttributeValue("name");
                            anim.FrameRate = child.GetAttributeValueInt("fps", 0);
                            anim.Loop = child.GetAttributeValueBool("loop", 0);
                            // Entries are single indices or inclusive ranges: "0-3,7" gives 0, 1,
                            // 2, 3, 7. A non-numeric entry makes Convert.ToInt32 throw, which
                            // leaves this handler before OnLoad.
                            string[] frameList = frames.Split(',');
                            for (int n = 0; n < frameList.Length; n++)
                            {
                                string[] f = frameList[n].Split('-');
                                if (f.Length == 2)
                                {
                                    int start = Convert.ToInt32(f[0], CultureInfo.InvariantCulture);
                                    int end = Convert.ToInt32(f[1], CultureInfo.InvariantCulture);
                                    for (int j = start; j <= end; j++)
                                        anim.Frame.Add(j);
                                }
                                else
                                    anim.Frame.Add(Convert.ToInt32(frameList[n], CultureInfo.InvariantCulture));
                            }
                            
                            mAnimation.Add(anim);
                        }
                    }
                }
                
                if (onLoad != null)
                    onLoad(this);
            }
            else
            {
                if (onFail != null)
                    onFail(this, e.Path, e.Error);
            }
        }

        // IsPlaying property
		public bool IsPlaying
		{
			get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
		}
		
		public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(Sprite), new PropertyMetadata(false, new PropertyChangedCallback(OnIsPlayingChange)));
		/// <summary>
		/// Only a change of value calls back. Play and Stop called directly do not update
		/// IsPlaying, so the two can disagree.
		/// </summary>
		public static void OnIsPlayingChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
            Sprite sprite = sender as Sprite;
			if ((bool)e.NewValue)
				sprite.Play();
			else
				sprite.Stop();
		}
		
		// Loop property
		public bool Loop
		{
			get { return (bool)GetValue(LoopProperty); }
            set { SetValue(LoopProperty, value); }
		}
		
		/// <summary>
		/// Defaults to true; Play(string) overwrites it with the animation's own setting.
		/// </summary>
		public static readonly DependencyProperty LoopProperty = DependencyProperty.Register("Loop", typeof(bool), typeof(Sprite), new PropertyMetadata(true));
		
		// Animation property
        public List<SpriteAnimation> Animation
		{
			get { return mAnimation; }
		}
				
		// CurrentAnimation property
		public object CurrentAnimation
		{
			get { return GetValue(CurrentAnimationProperty); }
			set { SetValue(CurrentAnimationProperty, value); }
		}
		
		public static readonly DependencyProperty CurrentAnimationProperty = DependencyProperty.Register("CurrentAnimation", typeof(object), typeof(Sprite), new PropertyMetadata(null, new PropertyChangedCallback(OnCurrentAnimationChange)));
		/// <summary>
		/// Selects an animation without starting it or applying its rate or loop, unlike
		/// Play(string). It always restarts at position 0. An unmatched name or an unsupported
		/// value leaves no animation, so playback runs through all frames.
		/// </summary>
		public static void OnCurrentAnimationChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			Sprite sprite = sender as Sprite;
			object obj = e.NewValue;
			sprite.mCurrentAnimation = null;
			sprite.mCurrentFrame = 0;
			if (obj is string)
			{
				// The first animation with a matching name wins.
				for (int i = 0; i < sprite.mAnimation.Count; i++)
				{
					if (sprite.mAnimation[i].Name == (string)obj)
					{
						sprite.mCurrentAnimation = sprite.mAnimation[i];
						break;
					}
				}
			}
			else if (obj is SpriteAnimation)
				sprite.mCurrentAnimation = (SpriteAnimation)obj;
		}
		        
        // SpriteFrame property
        List<SpriteFrame> mFrame;
        public List<SpriteFrame> Frame
        {
            get { return mFrame; }
            set
            {
                mFrame = value;
            }
        }

        // CurrentFrame property
        int mCurrentFrame;
        /// <summary>
        /// Setting this shows the frame at once through SetFrame; with an animation selected, the
        /// value is a position in that animation, not a sheet index.
        /// </summary>
        public int CurrentFrame
        {
            get { return mCurrentFrame; }
            set
            {
                mCurrentFrame = value;
                SetFrame(mCurrentFrame);
            }
        }
		
		// FrameRate property
        DispatcherTimer mTimer;
        /// <summary>
        /// Stored only as the timer interval. Setting 30 gives 33.33 ms, and reading back computes
        /// 1000 / 33.33 and truncates to 30. A zero interval reads as 0, and setting 0 is ignored.
        /// </summary>
        public int FrameRate
        {
            get { 
                if (mTimer.Interval.TotalMilliseconds != 0)
                    return (int)(1000 / mTimer.Interval.TotalMilliseconds);
                else
                    return 0;
        	}
            set { if (value != 0) mTimer.Interval = TimeSpan.FromMilliseconds((double)1000 / (double)value); }
        }
		
		private List<SpriteAnimation> mAnimation;
		private SpriteAnimation mCurrentAnimation;
		
		private XmlNode mXml;

        /// <summary>
        /// Unloaded stops the timer so it does not keep ticking after the control leaves the visual
        /// tree.
        /// </summary>
        public Sprite()
        {
            mFrame = new List<SpriteFrame>();
			mAnimation = new List<SpriteAnimation>();
            mTimer = new DispatcherTimer();
            this.mTimer.Tick += this.OnTimer;
            this.Unloaded += this.OnUnloaded;
        }

        /// <summary>
        /// The timer must exist before Source is assigned, because copying from the other sprite
        /// sets FrameRate. The lists come from the copied sprite rather than being created here.
        /// </summary>
        public Sprite(Sprite sprite)
        {
            mTimer = new DispatcherTimer();
            this.mTimer.Tick += this.OnTimer;
            this.Unloaded += this.OnUnloaded;
            Source = sprite;
        }

        // add more sprite sheet at runtime
        public void AddFrame(SpriteFrame frame)
        {
            mFrame.Add(frame);
        }

        /// <summary>
        /// The new frame gets the next index, equal to the frame count before the call.
        /// </summary>
        public void AddFrame(string name, int x, int y, int width, int height)
        {
            AddFrame(new SpriteFrame(name, x, y, width, height));
        }
		
		public void AddAnimation(SpriteAnimation animation)
		{
			mAnimation.Add(animation);
		}
		
		// get a sprite frame
		public SpriteFrame GetFrame(int index)
		{
			// Indices at or past the count return null.
			if (index < mFrame.Count)
				return mFrame[index];
			return null;
		}  
		
		/// <summary>
		/// Returns the first frame with this name; unnamed grid frames are never matched.
		/// </summary>
		public SpriteFrame GetFrame(string name)
		{
			for (int i = 0; i < mFrame.Count; i++)
			{
				if (mFrame[i].Name != null && mFrame[i].Name == name)
					return mFrame[i];
			}
			return null;	
		}      
		
		// get a brush of a frame
		public ImageBrush GetBrush(int index)
		{
			// The new brush shares the loaded image and shifts it by the frame's negated offset: a
			// frame at (64,32) gets a transform of (-64,-32). Background must already hold an
			// ImageBrush.
			SpriteFrame frame = GetFrame(index);
			if (frame != null)
			{
				ImageBrush brush = new ImageBrush();
				brush.ImageSource = ((ImageBrush)Background).ImageSource;
				brush.AlignmentX = System.Windows.Media.AlignmentX.Left;
				brush.AlignmentY = System.Windows.Media.AlignmentY.Top;
				brush.Stretch = System.Windows.Media.Stretch.None;
				
				brush.Transform = new TranslateTransform();
			    ((TranslateTransform)brush.Transform).X = -frame.X;
			    ((TranslateTransform)brush.Transform).Y = -frame.Y;
			    return brush;
			}
			return null;
		}
		
		public ImageBrush GetBrush(string name)
		{
			for (int i = 0; i < mFrame.Count; i++)
			{
				// Only the first frame with this name is used.
				if (mFrame[i].Name != null && mFrame[i].Name == name)
				return GetBrush(i);
			}
			return null;
		}
		
		// get a new ImageSource of a frame
        public ImageSource GetImage(int index)
		{
			SpriteFrame frame = GetFrame(index);
			if (frame != null)
			{
				// The frame is rendered into a new bitmap by sizing a canvas to the frame and
				// painting it with that frame's brush, so the result is a standalone image of the
				// one cell.
				Canvas canvas = new Canvas();
				canvas.Background = GetBrush(index);
				canvas.Width = frame.Width;
				canvas.Height = frame.Height;
				return new WriteableBitmap(canvas, null);
			}
			return null;
		}
		
		public ImageSource GetImage(string name)
		{
			for (int i = 0; i < mFrame.Count; i++)
			{
				if (mFrame[i].Name != null && mFrame[i].Name == name)
				return GetImage(i);
			}
			return null;
		}
		
        public void SetFrame(int index)
        {
            // With an animation selected, index is a position in its frame list, mapped to a sheet
            // index; an index at or past the relevant count is ignored.
            if (mCurrentAnimation is SpriteAnimation)
			{
				if (index < mCurrentAnimation.Frame.Count)
				{
                    ((TranslateTransform)Background.Transform).X = -mFrame[mCurrentAnimation.Frame[index]].X;
                    ((TranslateTransform)Background.Transform).Y = -mFrame[mCurrentAnimation.Frame[index]].Y;
                    Width = mFrame[mCurrentAnimation.Frame[index]].Width;
                    Height = mFrame[mCurrentAnimation.Frame[index]].Height;
                    CacheMode = CacheMode;
				}
			}
			else
			{
				if (index < mFrame.Count)
				{
                    ((TranslateTransform)Background.Transform).X = -mFrame[index].X;
                    ((TranslateTransform)Background.Transform).Y = -mFrame[index].Y;
                    Width = mFrame[index].Width;
                    Height = mFrame[index].Height;
                    CacheMode = CacheMode;
				}
			}
        }
		
		public void SetFrame(string name)
		{
			// Looks up the whole sheet by name whether or not an animation is selected; an unknown
			// name leaves the display unchanged.
			for (int i = 0; i < mFrame.Count; i++)
			{
				if (mFrame[i].Name == name)
				{
                    ((TranslateTransform)Background.Transform).X = -mFrame[i].X;
                    ((TranslateTransform)Background.Transform).Y = -mFrame[i].Y;
                    Width = mFrame[i].Width;
                    Height = mFrame[i].Height;
                    CacheMode = CacheMode;
                    break;
				}
			}			
		}
		
        // clear all frame
        public void Clear()
        {
            if (mTimer.IsEnabled)   mTimer.Stop();
            // Only frames are removed; animations remain.
            mFrame.Clear();
        }
		
		// play current frame
        public void Play()
        {
            // OnTimer has already advanced mCurrentFrame past the last frame shown, so resuming
            // continues from the next frame.
            Play(mCurrentFrame);
        }

        // play with starting frame
        public void Play(int startFrame)
        {
            // With no frames nothing happens. A start at or past the relevant count wraps to 0, so
            // Play(6) on a 4-frame animation starts at 0.
            if (mFrame.Count > 0)
            {
                mCurrentFrame = startFrame;
                if (mCurrentAnimation is SpriteAnimation)
                {
                    if (mCurrentFrame >= mCurrentAnimation.Frame.Count) mCurrentFrame = 0;
                }
                else if (mCurrentFrame >= mFrame.Count) mCurrentFrame = 0;
                mTimer.Start();
                // Drawing immediately shows the first frame without waiting one timer interval.
                OnTimer(null, null);
            }
        }
		
		// play an animation sequence
		public void Play(string name)
		{
			// The previous animation is dropped before the search, so an unknown name leaves none
			// selected and nothing starts.
			mCurrentAnimation = null;
			for (int i = 0; i < mAnimation.Count; i++)
			{
				if (mAnimation[i].Name == name)
				{
					mCurrentAnimation = mAnimation[i];
					break;
				}
			}
			if (mCurrentAnimation != null)
			{
				Loop = mCurrentAnimation.Loop;
				// An animation fps of 0 keeps the previous interval.
				FrameRate = mCurrentAnimation.FrameRate;
				mCurrentFrame = 0;
				mTimer.Start();
				OnTimer(null, null);
			}			
		}

        // stop playing
        public void Stop()
        {
            mTimer.Stop();
        }
		
		void OnTimer(object sender, EventArgs e)
		{
			// Draws the current position, then advances it. Animation frames [0,1,2,3,7] without
			// looping show sheet frames 0, 1, 2, 3 and 7; after 7 the position reaches 5, which
			// equals the count, so the timer stops and OnAnimationEnd gets the name. A later
			// Play() wraps 5 back to 0.
			if (mCurrentAnimation == null)
			{
		        ((TranslateTransform)Background.Transform).X = -mFrame[mCurrentFrame].X;
		        ((TranslateTransform)Background.Transform).Y = -mFrame[mCurrentFrame].Y;
		        Width = mFrame[mCurrentFrame].Width;
		        Height = mFrame[mCurrentFrame].Height;
		        mCurrentFrame++;
		        if (mCurrentFrame >= mFrame.Count)
		        {
		            if (Loop)
		                mCurrentFrame = 0;
		            else
		            {
		                Stop();
		                if (onEnd != null)
		                    onEnd(this, null);
		            }
		        }
			}
			else
			{
                ((TranslateTransform)Background.Transform).X = -mFrame[mCurrentAnimation.Frame[mCurrentFrame]].X;
                ((TranslateTransform)Background.Transform).Y = -mFrame[mCurrentAnimation.Frame[mCurrentFrame]].Y;
                Width = mFrame[mCurrentAnimation.Frame[mCurrentFrame]].Width;
                Height = mFrame[mCurrentAnimation.Frame[mCurrentFrame]].Height;
                mCurrentFrame++;
                if (mCurrentFrame >= mCurrentAnimation.Frame.Count)
                {
                    if (Loop)
                        mCurrentFrame = 0;
                    else
                    {
                        Stop();
                        if (onEnd != null)
                            onEnd(this, mCurrentAnimation.Name);
                    }
                }
			}
            CacheMode = CacheMode;
		}
				
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }
    }
}
