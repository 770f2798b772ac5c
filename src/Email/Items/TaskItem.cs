using System;
using System.Collections;
using System.Data;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A task (IPM.Task).
    /// </summary>
    [Serializable]
    public class TaskItem : OutlookItem
    {
        /// <summary>
        /// Values of Status (PidLidTaskStatus).
        /// </summary>
        public enum TaskStatus
        {
            TASK_NOT_STARTED = 0,
            TASK_IN_PROGRESS = 1,
            TASK_COMPLETED = 2,
            TASK_WAITING_ON_SOMEONE_ELSE = 3,
            TASK_DEFERRED = 4
        }

        public int ActualWork { get; set; }
        public string BCC { get; set; }
        public string CardData { get; set; }
        public string CC { get; set; }
        public bool Complete { get; set; }
        public DateTime DateCompleted { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime ExpiryTime { get; set; }
        public DateTime FlagDueBy { get; set; }
        public int Flags { get; set; }
        public int Ordinal { get; set; }
        public string Owner { get; set; }
        public int PercentComplete { get; set; }
        public string ReceivedOnBehalfOfEntryID { get; set; }
        public string Recurrence { get; set; }
        public string Role { get; set; }
        public string SchedulePlusPriority { get; set; }
        public DateTime StartDate { get; set; }
        public int Status { get; set; }
        public string StatusOnCompletionRecipients { get; set; }
        public string StatusUpdateRecipients { get; set; }
        public bool TaskAccepted { get; set; }
        public bool TaskDeadOccur { get; set; }
        public bool TaskFCreator { get; set; }
        public int TaskHistory { get; set; }
        public bool TaskResetReminder { get; set; }
        public bool TeamTask { get; set; }
        public string To { get; set; }
        public int TotalWork { get; set; }
        public bool UnRead { get; set; }

        public TaskItem(long p_lngID, DataRow p_dataRowObj, DataTable p_dTblAttachments)
            : base(p_lngID, p_dataRowObj, p_dTblAttachments)
        {
            DataRow r = p_dataRowObj;
            ActualWork = Number(r, "8110");
            BCC = Text(r, "e02");
            CC = Text(r, "e03");
            Complete = Flag(r, "811c");
            DateCompleted = Time(r, "810f");
            DueDate = Time(r, "8105");
            ExpiryTime = Time(r, "15");
            FlagDueBy = Time(r, "8105");
            Flags = Number(r, "e07");
            Ordinal = Number(r, "8123");
            Owner = Text(r, "811f");
            PercentComplete = (int)Math.Round(Real(r, "8102") * 100);
            ReceivedOnBehalfOfEntryID = Text(r, "43");
            Recurrence = Hex(r, "8116");
            Role = Text(r, "8127");
            StartDate = Time(r, "8104");
            Status = Number(r, "8101");
            TaskAccepted = Flag(r, "8108");
            TaskDeadOccur = Flag(r, "8109");
            TaskFCreator = Flag(r, "811e");
            TaskHistory = Number(r, "811a");
            TaskResetReminder = Flag(r, "8107");
            TeamTask = Flag(r, "8103");
            To = Text(r, "e04");
            TotalWork = Number(r, "8111");
            UnRead = (Number(r, "e07") & 0x1) == 0;
        }
    }
}
