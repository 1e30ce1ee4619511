/*
 * Builds SharePoint timer schedules from a period and a start/end pair, falling back to fixed
 * defaults when either value is zero or negative. CreateJobSchedule picks the factory for the
 * period and feeds the two values into that schedule's first begin/end pair: minutes for hourly,
 * hours for daily, days of the week for weekly, days for monthly and months for yearly, with
 * constants for the remaining fields. The Create*Schedule factories copy their arguments into new
 * schedule objects and can be called directly.
 */
using System;
using Microsoft.SharePoint;

namespace DE.Daltedor.SharePoint.Common.Deployment.Administration {
    /// <summary>
    /// Automatic Scheduling creates Job Schedule with default time values
    /// if there are no user plugin values
    /// </summary>
    public sealed class AutomaticScheduling {
        public AutomaticScheduling() {
        }

        public static SPSchedule CreateJobSchedule(Period automaticSchedulingDuration, int automaticSchedulingStart, int automaticSchedulingEnd) {
            switch(automaticSchedulingDuration) {
                case Period.Hourly:
                    // Either value being zero or negative selects the default window of minutes 0
                    // to 5, so a start of 0 with an end of 10 still gives 0 to 5, not 0 to 10.
                    return (automaticSchedulingStart <= 0 || automaticSchedulingEnd <= 0) ? CreateHourlySchedule(0, 5) : CreateHourlySchedule(automaticSchedulingStart, automaticSchedulingEnd);
                case Period.Daily:
                    // The default runs between hours 3 and 4; explicit values become the begin and
                    // end hour, with minutes and seconds at zero.
                    return (automaticSchedulingStart <= 0 || automaticSchedulingEnd <= 0) ? CreateDailySchedule(3, 4, 0, 0, 0, 0) : CreateDailySchedule(automaticSchedulingStart, automaticSchedulingEnd, 0, 0, 0, 0);
                case Period.Weekly:
                    if(automaticSchedulingStart <= 0 || automaticSchedulingEnd <= 0) {
                        return CreateWeeklySchedule(DayOfWeek.Monday, DayOfWeek.Sunday, 3, 4, 0, 0, 0, 0);
                    }
                    DayOfWeek beginDayOfWeek;
                    DayOfWeek endDayOfWeek;
                    // Days are numbered 1 to 7 starting with Monday; 1 to 6 are cast directly
                    // because DayOfWeek numbers Monday 1 through Saturday 6, while 7 maps to
                    // Sunday, which DayOfWeek numbers 0. Example: start 1 and end 7 give Monday to
                    // Sunday.
                    if(automaticSchedulingStart == 7) {
                        beginDayOfWeek = DayOfWeek.Sunday;
                    } else {
                        beginDayOfWeek = (DayOfWeek)automaticSchedulingStart;
                    }
                    if(automaticSchedulingEnd == 7) {
                        endDayOfWeek = DayOfWeek.Sunday;
                    } else {
                        endDayOfWeek = (DayOfWeek)automaticSchedulingEnd;
                    }
                    // The hour window stays fixed at 3 to 4 whichever days are given.
                    return CreateWeeklySchedule(beginDayOfWeek, endDayOfWeek, 3, 4, 0, 0, 0, 0);
                case Period.Monthly:
                    // Explicit values become the begin and end day of the month; the default runs
                    // on day 1 only, between hours 3 and 4.
                    return (automaticSchedulingStart <= 0 || automaticSchedulingEnd <= 0) ? CreateMonthlySchedule(1, 1, 3, 4, 0, 0, 0, 0) : CreateMonthlySchedule(automaticSchedulingStart, automaticSchedulingEnd, 3, 4, 0, 0, 0, 0);
                case Period.Yearly:
                    // Here the values are months, with days fixed at 1 and hours at 10 to 12; the
                    // default is January 1 only.
                    return (automaticSchedulingStart <= 0 || automaticSchedulingEnd <= 0) ? CreateYearlySchedule(1, 1, 1, 1, 10, 12, 0, 0, 0, 0) : CreateYearlySchedule(automaticSchedulingStart, automaticSchedulingEnd, 1, 1, 10, 12, 0, 0, 0, 0);
                default:
                    // Any other Period value yields null instead of a schedule.
                    return null;
            }
        }

        public static SPMinuteSchedule CreateMinuteSchedule(int beginSecond, int endSecond, int interval) {
            return new SPMinuteSchedule
                   {
                       BeginSecond = beginSecond,
                       EndSecond = endSecond,
                       Interval = interval
                   };
        }

        public static SPHourlySchedule CreateHourlySchedule(int beginMinute, int endMinute) {
            return new SPHourlySchedule
                   {
                       BeginMinute = beginMinute,
                       EndMinute = endMinute
                   };
        }

        public static SPDailySchedule CreateDailySchedule(int beginHour, int endHour, int beginMinute, int endMinute, int beginSecond, int endSecond) {
            return new SPDailySchedule
                   {
                       BeginHour = beginHour,
                       BeginMinute = beginMinute,
                       BeginSecond = beginSecond,
                       EndHour = endHour,
                       EndMinute = endMinute,
                       EndSecond = endSecond
                   };
        }

        public static SPWeeklySchedule CreateWeeklySchedule(DayOfWeek beginDayOfWeek, DayOfWeek endDayOfWeek, int beginHour, int endHour, int beginMinute, int endMinute, int beginSecond, int endSecond) {
            return new SPWeeklySchedule
                   {
                       BeginDayOfWeek = beginDayOfWeek,
                       BeginHour = beginHour,
                       BeginMinute = beginMinute,
                       BeginSecond = beginSecond,
                       EndDayOfWeek = endDayOfWeek,
                       EndHour = endHour,
                       EndMinute = endMinute,
                       EndSecond = endSecond
                   };
        }

        public static SPMonthlySchedule CreateMonthlySchedule(int beginDay, int endDay, int beginHour, int endHour, int beginMinute, int endMinute, int beginSecond, int endSecond) {
            return new SPMonthlySchedule
                   {
                       BeginDay = beginDay,
                       BeginHour = beginHour,
                       BeginMinute = beginMinute,
                       BeginSecond = beginSecond,
                       EndDay = endDay,
                       EndHour = endHour,
                       EndMinute = endMinute,
                       EndSecond = endSecond
                   };
        }

        public static SPYearlySchedule CreateYearlySchedule(int beginMonth, int endMonth, int beginDay, int endDay, int beginHour, int endHour, int beginMinute, int endMinute, int beginSecond, int endSecond) {
            return new SPYearlySchedule
                   {
                       BeginMonth = beginMonth,
                       BeginDay = beginDay,
                       BeginHour = beginHour,
                       BeginMinute = beginMinute,
                       BeginSecond = beginSecond,
                       EndMonth = endMonth,
                       EndDay = endDay,
                       EndHour = endHour,
                       EndMinute = endMinute,
                       EndSecond = endSecond
                   };
        }
    }
}
