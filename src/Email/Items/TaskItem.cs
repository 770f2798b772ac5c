/*
 * Builds a task from its property row. The base constructor reads the common fields and bodies;
 * this constructor then reads the task's work, dates, status, ownership and flags, each falling
 * back to 0, false, null or NoDate when its column is missing.
 */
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
            // ActualWork and TotalWork are whole numbers; getNumber truncates text with a decimal
            // part, so "90.7" becomes 90.
            ActualWork = getNumber(p_dataRowObj, "8110");
            BCC = getText(p_dataRowObj, "e02");
            CC = getText(p_dataRowObj, "e03");
            Complete = getFlag(p_dataRowObj, "811c");
            DateCompleted = getTime(p_dataRowObj, "810f");
            // DueDate and FlagDueBy both read column 8105, so they always hold the same value.
            DueDate = getTime(p_dataRowObj, "8105");
            ExpiryTime = getTime(p_dataRowObj, "15");
            FlagDueBy = getTime(p_dataRowObj, "8105");
            Flags = getNumber(p_dataRowObj, "e07");
            Ordinal = getNumber(p_dataRowObj, "8123");
            Owner = getText(p_dataRowObj, "811f");
            // Column 8102 holds a fraction, which is scaled to a percent. Math.Round rounds halves
            // to even, so 0.125 gives 12.5 and then 12, while 0.25 gives 25; a missing or
            // non-numeric value gives 0.
            PercentComplete = (int)Math.Round(getReal(p_dataRowObj, "8102") * 100);
            ReceivedOnBehalfOfEntryID = getText(p_dataRowObj, "43");
            Recurrence = getText(p_dataRowObj, "8116");
            Role = getText(p_dataRowObj, "8127");
            StartDate = getTime(p_dataRowObj, "8104");
            // Status keeps the raw number from column 8101 without a cast to TaskStatus; values 0
            // to 4 match its members, and any other value is kept as it is.
            Status = getNumber(p_dataRowObj, "8101");
            TaskAccepted = getFlag(p_dataRowObj, "8108");
            TaskDeadOccur = getFlag(p_dataRowObj, "8109");
            TaskFCreator = getFlag(p_dataRowObj, "811e");
            TaskHistory = getNumber(p_dataRowObj, "811a");
            TaskResetReminder = getFlag(p_dataRowObj, "8107");
            TeamTask = getFlag(p_dataRowObj, "8103");
            To = getText(p_dataRowObj, "e04");
            TotalWork = getNumber(p_dataRowObj, "8111");
            // UnRead is true when bit 0x1 of the e07 number is clear, so a task without that
            // column counts as unread.
            UnRead = (getNumber(p_dataRowObj, "e07") & 0x1) == 0;
        }
    }
}
