/*
 * Turns an ExecutionEventConstruct into a scheduler entry, copying its construct ID, result code
 * (cast to ConstructRunResultType), result text and start time. The entry's ID and end time depend
 * on whether the event carries an instance ID. ID and ConstructID are fixed at construction, while
 * the start, end and result fields stay settable.
 */
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using System;

namespace BelveNex.SMC
{
    public class SchedulerItemConstruct
    {
        private DateTime m_StartedOn;
        private DateTime m_EndedOn;
        private string m_ResultText;
        private string m_ID;

        private string m_ConstructID;
        private ConstructRunResultType m_RunResultType;

        public string ID
        {
            get
            {
                return m_ID;
            }
        }

        public string ConstructID
        {
            get
            {
                return m_ConstructID;
            }
        }

        public DateTime End
        {
            get
            {
                return m_EndedOn;
            }
            set
            {
                m_EndedOn = value;
            }
        }

        public DateTime Start
        {
            get
            {
                return m_StartedOn;
            }
            set
            {
                m_StartedOn = value;
            }
        }

        public ConstructRunResultType RunResultType
        {
            get
            {
                return m_RunResultType;
            }
            set
            {
                m_RunResultType = value;
            }
        }

        public string ResultText
        {
            get
            {
                return m_ResultText;
            }
            set
            {
                m_ResultText = value;
            }
        }

        public SchedulerItemConstruct(ExecutionEventConstruct eec)
        {
            m_ConstructID = eec.ConstructID;
            m_RunResultType = (ConstructRunResultType)eec.ResultCode;
            m_ResultText = eec.ResultText;
            m_StartedOn = eec.StartDateTime;
            // Without an instance ID, the entry gets a fresh GUID and ends when it starts, giving
            // zero duration. With one, the instance ID becomes the entry ID, and End holds the
            // value InfoManager.GetMinDateTime returns until a caller sets it.
            if (string.IsNullOrEmpty(eec.InstanceID))
            {
                m_ID = Guid.NewGuid().ToString();
                m_EndedOn = eec.StartDateTime;
            }
            else
            {
                m_ID = eec.InstanceID;
                m_EndedOn = InfoManager.GetMinDateTime();
            }
        }
    }
}
