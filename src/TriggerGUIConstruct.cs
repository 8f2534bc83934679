/*
 * Wraps a trigger for display. The constructor resolves its drawing brush and whether it is active
 * once, through the shared trigger UI singleton. These values are then exposed read-only. A
 * disallowed trigger gets a faded brush, a message from resources and a bold notice in its
 * tooltip, and the tooltip is rebuilt each time ItemTooltip is read.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Triggers;
using BelveNex.Triggers.Stock.UI;

namespace BelveNex.SMC.GUI
{
    public class TriggerGUIConstruct : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private Trigger m_Trigger;
        private bool m_IsAllowed;
        private bool m_Enabled;
        private Brush m_VectorDrawingBrush;


        public Trigger TriggerObject
        {
            get
            {
                return m_Trigger;
            }
        }

        public bool IsAllowed
        {
            get
            {
                return m_IsAllowed;
            }
        }

        public bool Enabled
        {
            get
            {
                return m_Enabled;
            }
        }

        public Brush VectorDrawingBrush
        {
            get
            {
                return m_VectorDrawingBrush;
            }
        }

        /// <summary>
        /// Builds a new Border and TextBlock on each get, so each read receives its own element.
        /// </summary>
        public Border ItemTooltip
        {
            get
            {
                return GetTooltip();
            }
        }

        public string NotAllowedMessage
        {
            get
            {
                // Empty for allowed triggers, so a binding on it shows nothing unless the trigger
                // is unavailable.
                if (IsAllowed)
                    return string.Empty;
                else
                    return R.UnavailableTriggerMessage;
            }
        }

        public TriggerGUIConstruct(Trigger trigger)
        {

            m_Trigger = trigger;
            // A null trigger is shown as allowed with a transparent brush instead of being
            // rejected.
            if (m_Trigger != null)
            {
                m_VectorDrawingBrush = TriggerUISingleton.Instance.GetTriggerDrawingBrush(m_Trigger);
                m_IsAllowed = TriggerUISingleton.Instance.IsTriggerActive(m_Trigger);
                // Disallowed triggers are faded to a quarter opacity on the brush the singleton
                // returned.
                if (!m_IsAllowed)
                    m_VectorDrawingBrush.Opacity = 0.25;
            }
            else
            {
                m_VectorDrawingBrush = Brushes.Transparent;
                m_IsAllowed = true;
            }
        }


        private Border GetTooltip()
        {

            TextBlock t = new TextBlock
            {
                TextWrapping = System.Windows.TextWrapping.Wrap,
            };
            t.Inlines.Add(this.m_Trigger.Description);

            if (!IsAllowed)
            {
                // The leading newline puts the bold notice on its own line under the description.
                Bold b = new Bold(new Run(string.Format("{0}{1}", Environment.NewLine, this.NotAllowedMessage)));
                t.Inlines.Add(b);                
            }

            // Capped at 400 device-independent units, so the wrapped text breaks onto new lines
            // instead of widening the tooltip.
            Border toolTip = new Border
            {
                MaxWidth = 400d
            };
            toolTip.Child = t;
            return toolTip;
        }
    }

}
