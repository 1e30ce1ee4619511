// Stand-in for SharePoint's timer job schedules, written for this project: the fields that a
// schedule is made of, saved with its job.
using System;
using System.Xml.Serialization;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Only the fields are kept. Unlike SharePoint, this SPSchedule has no FromString or
    /// NextOccurrence.
    /// </summary>
    [XmlInclude(typeof(SPMinuteSchedule)), XmlInclude(typeof(SPHourlySchedule)), XmlInclude(typeof(SPDailySchedule)),
     XmlInclude(typeof(SPWeeklySchedule)), XmlInclude(typeof(SPMonthlySchedule)), XmlInclude(typeof(SPYearlySchedule))]
    public abstract class SPSchedule
    {
    }

    public class SPMinuteSchedule : SPSchedule
    {
        public int BeginSecond { get; set; }
        public int EndSecond { get; set; }
        public int Interval { get; set; }
    }

    public class SPHourlySchedule : SPSchedule
    {
        public int BeginMinute { get; set; }
        public int EndMinute { get; set; }
    }

    public class SPDailySchedule : SPSchedule
    {
        public int BeginHour { get; set; }
        public int BeginMinute { get; set; }
        public int BeginSecond { get; set; }
        public int EndHour { get; set; }
        public int EndMinute { get; set; }
        public int EndSecond { get; set; }
    }

    public class SPWeeklySchedule : SPDailySchedule
    {
        public DayOfWeek BeginDayOfWeek { get; set; }
        public DayOfWeek EndDayOfWeek { get; set; }
    }

    public class SPMonthlySchedule : SPDailySchedule
    {
        public int BeginDay { get; set; }
        public int EndDay { get; set; }
    }

    public class SPYearlySchedule : SPMonthlySchedule
    {
        public int BeginMonth { get; set; }
        public int EndMonth { get; set; }
    }
}
