using System;

namespace PrinoVex.UIFramework
{
    /// <summary>
    /// Sent when a link of the welcome screen is clicked.
    /// </summary>
    public class LinkEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Sent by the main form to cancel the running work. The work is stopped unless the sender
    /// sets m_bStopExport to false.
    /// </summary>
    public class CancelExportEventArgs : EventArgs
    {
        public bool m_bStopExport = true;
    }

    /// <summary>
    /// Progress of the running work: a percentage and a status text.
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        private int m_iStatusPercent;
        private string m_strStatus;

        public StatusEventArgs(int p_iStatusPercent, string p_strStatus)
        {
            m_iStatusPercent = p_iStatusPercent;
            m_strStatus = p_strStatus;
        }

        public int StatusPercent
        {
            get { return m_iStatusPercent; }
        }

        public string StrStatus
        {
            get { return m_strStatus; }
        }
    }

    /// <summary>
    /// Asks whether the message preview is to be shown.
    /// </summary>
    public class ShowPreviewEventArgs : EventArgs
    {
        private bool m_bShowPreview;

        public ShowPreviewEventArgs(bool p_bShowPreview)
        {
            m_bShowPreview = p_bShowPreview;
        }

        public bool ShowPreview
        {
            get { return m_bShowPreview; }
        }
    }

    /// <summary>
    /// A control that runs a job on a file once it is initialised.
    /// </summary>
    public interface IProcessControl
    {
        void Init();
    }
}
