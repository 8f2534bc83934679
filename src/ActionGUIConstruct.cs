/*
 * Wraps a licensed action for display in a WPF view. The constructor keeps the license object and
 * converts its icon to a WPF image once, through an in-memory PNG. The label, description and
 * allowed state are read straight from the license object on every access. The tooltip is rebuilt
 * on each read and adds a bold unavailable message when the license is not active.
 */
using BelveNex.Constructs.v11.Licensing;
using BelveNex.Resources.SMC.GUI;
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Drawing;
using Image = System.Windows.Controls.Image;

namespace BelveNex.SMC.GUI
{
    public class ActionGUIConstruct : INotifyPropertyChanged
    {
        /// <summary>
        /// Source for Label, Description and IsAllowed; none of these values are cached here, so
        /// changes on the license object show on the next read.
        /// </summary>
        private ActionLicenseConstruct m_ActionObject;
        private ImageSource m_ActionImageSource;

        /// <summary>
        /// Determines if the license for this action is active and allowed.
        /// </summary>
        public Boolean IsAllowed
        {
            get { return this.m_ActionObject.IsActive; }
        }

        /// <summary>
        /// Gets the item tooltip.
        /// </summary>
        public Border ItemTooltip
        {
            // A new Border and TextBlock are built on every read, so callers never share a tooltip
            // instance.
            get { return GetTooltip(); }
        }

        /// <summary>
        /// Gets the action image source.
        /// </summary>
        public ImageSource ActionImageSource
        {
            get { return this.m_ActionImageSource; }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public String Label
        {
            get { return this.m_ActionObject.Label; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public String Description
        {
            get { return this.m_ActionObject.Description; }
        }

        /// <summary>
        /// Gets the not allowed message.
        /// </summary>
        public String NotAllowedMessage
        {
            get
            {
                // An active license yields an empty string, so bound text shows nothing rather
                // than a stale message.
                if (this.IsAllowed)
                {
                    return String.Empty;
                }
                else
                {
                    return R.UnavailableActionMessage;
                }
            }
        }

        /// <summary>
        /// Instance Constructor
        /// </summary>
        public ActionGUIConstruct(ActionLicenseConstruct licenseConstruct)
        {
            this.m_ActionObject = licenseConstruct;

            // The icon goes from GDI to WPF: Icon to Bitmap, then encoded as PNG into the stream,
            // then decoded by a WPF PNG decoder.
            Bitmap bitmapsource = licenseConstruct.ImageIcon.ToBitmap();
            MemoryStream stream = new MemoryStream();
            bitmapsource.Save(stream, ImageFormat.Png);
            // Save leaves the stream position at its end, so the stream is rewound before the
            // decoder reads from it.
            stream.Seek(0, SeekOrigin.Begin);
            PngBitmapDecoder decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.None, BitmapCacheOption.Default);
            // If the decoder finds no frames, the image source stays null and ActionImageSource
            // returns null.
            this.m_ActionImageSource = decoder.Frames.Count > 0 ? decoder.Frames[0] : null;
        }

        /// <summary>
        /// Gets the action license construct.
        /// </summary>
        /// <returns></returns>
        public ActionLicenseConstruct GetActionLicenseConstruct()
        {
            return this.m_ActionObject;
        }

        /// <summary>
        /// Gets the tooltip.
        /// </summary>
        /// <returns></returns>
        private Border GetTooltip()
        {
            TextBlock textBlock = new TextBlock();
            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.Inlines.Add(this.m_ActionObject.Description);

            if (!this.IsAllowed)
            {
                // The leading newline puts the bold unavailable message on its own line below the
                // description.
                Bold bold = new Bold(new Run(String.Format("{0}{1}", Environment.NewLine, this.NotAllowedMessage)));
                textBlock.Inlines.Add(bold);
            }

            Border toolTip = new Border();
            // The 400 width cap lets the wrapping TextBlock break long descriptions instead of
            // growing the tooltip.
            toolTip.MaxWidth = 400;
            toolTip.Child = textBlock;

            return toolTip;
        }

        #region NotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
