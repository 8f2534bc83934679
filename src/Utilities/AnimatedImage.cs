using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Image = System.Windows.Controls.Image;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// An image that plays a loading animation. LoadAnimatedBitmap takes the frames of a bitmap
    /// (an animated GIF gives several, with its own frame delays) and shows the first one;
    /// StartAnimate plays them in a loop until StopAnimate, which goes back to the first frame. A
    /// bitmap with a single frame is turned around its centre instead.
    /// </summary>
    public class AnimatedImage : Image
    {
        private const int PropertyTagFrameDelay = 0x5100;

        private readonly List<BitmapSource> m_Frames = new List<BitmapSource>();
        private readonly List<TimeSpan> m_Delays = new List<TimeSpan>();
        private readonly DispatcherTimer m_Timer = new DispatcherTimer();
        private readonly RotateTransform m_Rotation = new RotateTransform();
        private int m_CurrentFrame;

        public AnimatedImage()
        {
            m_Timer.Tick += Timer_Tick;
            RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            RenderTransform = m_Rotation;
        }

        public void LoadAnimatedBitmap(Bitmap bitmap)
        {
            StopAnimate();
            m_Frames.Clear();
            m_Delays.Clear();

            FrameDimension dimension = new FrameDimension(bitmap.FrameDimensionsList[0]);
            int frameCount = bitmap.GetFrameCount(dimension);
            byte[] delays = null;
            if (frameCount > 1 && Array.IndexOf(bitmap.PropertyIdList, PropertyTagFrameDelay) >= 0)
                delays = bitmap.GetPropertyItem(PropertyTagFrameDelay).Value;

            for (int i = 0; i < frameCount; i++)
            {
                bitmap.SelectActiveFrame(dimension, i);
                m_Frames.Add(ToBitmapSource(bitmap));

                // The GIF delay is in hundredths of a second, four bytes a frame; none means 0.1 s.
                int delay = (delays != null && delays.Length >= (i + 1) * 4) ? BitConverter.ToInt32(delays, i * 4) * 10 : 0;
                m_Delays.Add(TimeSpan.FromMilliseconds(delay > 0 ? delay : 100));
            }
            bitmap.SelectActiveFrame(dimension, 0);

            m_CurrentFrame = 0;
            Source = m_Frames.Count > 0 ? m_Frames[0] : null;
        }

        public void StartAnimate()
        {
            if (m_Frames.Count > 1)
            {
                m_Timer.Interval = m_Delays[m_CurrentFrame];
                m_Timer.Start();
            }
            else
            {
                DoubleAnimation turn = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever };
                m_Rotation.BeginAnimation(RotateTransform.AngleProperty, turn);
            }
        }

        public void StopAnimate()
        {
            m_Timer.Stop();
            m_Rotation.BeginAnimation(RotateTransform.AngleProperty, null);
            m_CurrentFrame = 0;
            if (m_Frames.Count > 0)
                Source = m_Frames[0];
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            m_CurrentFrame = (m_CurrentFrame + 1) % m_Frames.Count;
            Source = m_Frames[m_CurrentFrame];
            m_Timer.Interval = m_Delays[m_CurrentFrame];
        }

        private static BitmapSource ToBitmapSource(Bitmap frame)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Copied so that a GIF frame is saved as itself rather than as the whole file.
                using (Bitmap copy = new Bitmap(frame))
                {
                    copy.Save(stream, ImageFormat.Png);
                }
                stream.Position = 0;

                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
