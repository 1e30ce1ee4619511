/*
 * Exercises the admin web service and the scheduling helper against the per-test site state that
 * the base constructor sets up. CreateJob turns a name, type, period and start/end into a
 * JobSettings with scheduling items and parameters, and hands it to the service. The tests then
 * read job definitions or web.config modifications back through a new SPSite. Because each test
 * starts from an empty state folder, Single() and Empty() see only what that test created. The
 * schedule tests call AutomaticScheduling.CreateJobSchedule directly and cast the result to the
 * schedule type each Period should produce.
 */
using System;
using System.Linq;
using DE.Daltedor.SharePoint.Common.Deployment;
using DE.Daltedor.SharePoint.Common.Deployment.Administration;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;
using Item = DE.Daltedor.SharePoint.Common.Deployment.Administration.Item;

namespace DE.Daltedor.Tests
{
    public class AdminTests : StubTestBase
    {
        private const string JobType = "Microsoft.SharePoint.Administration.SPJobDefinition, Microsoft.SharePoint";
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own service
        /// object and site.
        /// </summary>
        private readonly AdminTasksWebService _service = new AdminTasksWebService();
        private readonly SPSite _site;

        public AdminTests()
        {
            // Opened once so tests can pass the site ID, in string form, to IsJobDefined and
            // DeleteJob.
            _site = new SPSite(SiteUrl);
        }

        /// <summary>
        /// Scheduling goes in as three named Items whose values are strings: the period name, start
        /// and end. Each parameter gets the value name + "-value", so "Days" becomes "Days-value",
        /// which the first test reads back from job.Properties.
        /// </summary>
        private void CreateJob(string name, string type, Period period, int start, int end, params string[] parameters)
        {
            var settings = new JobSettings { SiteUrl = SiteUrl, JobName = name, JobType = type };
            settings.SchedulingInformation.Add(new Item { Name = "AutomaticSchedulingDuration", Value = period.ToString() });
            settings.SchedulingInformation.Add(new Item { Name = "AutomaticSchedulingStart", Value = start.ToString() });
            settings.SchedulingInformation.Add(new Item { Name = "AutomaticSchedulingEnd", Value = end.ToString() });
            foreach (var parameter in parameters)
                settings.Parameters.Add(new Item { Name = parameter, Value = parameter + "-value" });
            _service.CreateJob(settings);
        }

        private SPJobDefinition[] Jobs()
        {
            // Reads the job definitions through a new SPSite on each call, after the service has
            // saved them.
            return new SPSite(SiteUrl).WebApplication.JobDefinitions.ToArray();
        }

        [Fact]
        public void CreateJob_SavesJobWithScheduleAndParameters()
        {
            // Weekly with start 1 and end 5 is expected to give Monday through Friday, the same
            // 1-to-7 mapping the theory at the end of the class checks.
            CreateJob("clean", JobType, Period.Weekly, 1, 5, "Target", "Days");
            var job = Jobs().Single();
            Assert.Equal("clean", job.Name);
            var schedule = Assert.IsType<SPWeeklySchedule>(job.Schedule);
            Assert.Equal(DayOfWeek.Monday, schedule.BeginDayOfWeek);
            Assert.Equal(DayOfWeek.Friday, schedule.EndDayOfWeek);
            Assert.Equal("Days-value", job.Properties["Days"]);
        }

        [Fact]
        public void CreateJob_MakesNothingForATypeThatIsNoJobDefinition()
        {
            // StringBuilder is not an SPJobDefinition. The service is expected to create nothing
            // and not throw, because an exception would fail this test.
            CreateJob("odd", "System.Text.StringBuilder", Period.Daily, 0, 0);
            Assert.Empty(Jobs());
        }

        [Fact]
        public void IsJobDefined_FindsSavedJobsByName()
        {
            CreateJob("one", JobType, Period.Daily, 0, 0);
            // The second argument is the site ID as a string, not the site URL.
            Assert.True(_service.IsJobDefined("one", _site.ID.ToString()));
            Assert.False(_service.IsJobDefined("two", _site.ID.ToString()));
        }

        [Fact]
        public void DeleteJob_RemovesOnlyThatJob()
        {
            CreateJob("one", JobType, Period.Daily, 0, 0);
            CreateJob("two", JobType, Period.Daily, 0, 0);
            _service.DeleteJob("one", _site.ID.ToString());
            // Comparing the whole name sequence checks that "one" is gone and that "two" is still
            // there and unchanged.
            Assert.Equal(new[] { "two" }, Jobs().Select(j => j.Name));
        }

        /// <summary>
        /// Writes under state/ by default, inside the folder SHAREPOINT_STUB_ROOT points at. The
        /// first modification carries a child node in Root's default namespace and has Sequence 1.
        /// The second has no Sequence and a text value padded with whitespace and newlines.
        /// </summary>
        private string ModificationsXml(string name = "state/mods.xml")
        {
            return Write(name, "<Root xmlns=\"http://daltedor/2009/07/Deployment/1.0/AppConfigModifications\">"
                + "<AppConfigModification Name=\"add[@key='A']\" XPath=\"configuration/appSettings\" Owner=\"o\" Sequence=\"1\" Type=\"EnsureChildNode\"><add key=\"A\" value=\"1\"/></AppConfigModification>"
                + "<AppConfigModification Name=\"debug\" XPath=\"configuration/system.web/compilation\" Owner=\"o\" Type=\"EnsureAttribute\">\n   true  \n</AppConfigModification></Root>");
        }

        [Fact]
        public void ModifyWebConfig_AddsAndRemovesModifications()
        {
            _service.ModifyWebConfig(ModificationsXml(), SiteUrl, false);
            var modifications = new SPSite(SiteUrl).WebApplication.WebConfigModifications;
            Assert.Equal(2, modifications.Count);
            Assert.StartsWith("<add key=\"A\" value=\"1\"", modifications[0].Value);
            // The stored value must be the inner node serialized without the xmlns it inherits
            // from Root.
            Assert.DoesNotContain("xmlns", modifications[0].Value);
            Assert.Equal(1u, modifications[0].Sequence);
            // The padded text "\n   true  \n" is expected to come back trimmed to "true".
            Assert.Equal("true", modifications[1].Value);

            // With the third argument true, the same file removes the modifications it added.
            _service.ModifyWebConfig(ModificationsXml(), SiteUrl, true);
            Assert.Empty(new SPSite(SiteUrl).WebApplication.WebConfigModifications);

            // "outside.xml" lies in Dir but not under state/. The service is expected to reject it
            // with ArgumentException before adding anything, which the next assert confirms.
            Assert.Throws<ArgumentException>(() => _service.ModifyWebConfig(ModificationsXml("outside.xml"), SiteUrl, false));
            Assert.Empty(new SPSite(SiteUrl).WebApplication.WebConfigModifications);
        }

        [Fact]
        public void AppConfigModifier_FeatureOverloadFindsWebFromFeatureParent()
        {
            // The feature overload finds the web application through the feature's Parent, here
            // the site, instead of a URL.
            var properties = new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = _site } };
            AppConfigModifier.Execute(ModificationsXml(), properties, false);
            Assert.Equal(2, new SPSite(SiteUrl).WebApplication.WebConfigModifications.Count);
        }

        [Fact]
        public void Schedules_DefaultsWithoutStartOrEndAndGivenValues()
        {
            // A start of 0 counts as "not given": the hourly schedule falls back to minutes 0 to
            // 5, and the given end of 7 is not used.
            var hourly = (SPHourlySchedule)AutomaticScheduling.CreateJobSchedule(Period.Hourly, 0, 7);
            Assert.Equal(new[] { 0, 5 }, new[] { hourly.BeginMinute, hourly.EndMinute });
            hourly = (SPHourlySchedule)AutomaticScheduling.CreateJobSchedule(Period.Hourly, 10, 20);
            Assert.Equal(new[] { 10, 20 }, new[] { hourly.BeginMinute, hourly.EndMinute });
            // Daily with start 5 and end 0 gives hours 3 to 4. A missing end therefore resets both
            // bounds to the default, not just the end.
            var daily = (SPDailySchedule)AutomaticScheduling.CreateJobSchedule(Period.Daily, 5, 0);
            Assert.Equal(new[] { 3, 4 }, new[] { daily.BeginHour, daily.EndHour });
            daily = (SPDailySchedule)AutomaticScheduling.CreateJobSchedule(Period.Daily, 1, 2);
            Assert.Equal(new[] { 1, 2 }, new[] { daily.BeginHour, daily.EndHour });
            // Weekly with no bounds is expected to span Monday to Sunday.
            var weekly = (SPWeeklySchedule)AutomaticScheduling.CreateJobSchedule(Period.Weekly, 0, 0);
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Sunday }, new[] { weekly.BeginDayOfWeek, weekly.EndDayOfWeek });
            // Monthly with no bounds defaults to day 1 through day 1, starting at hour 3.
            var monthly = (SPMonthlySchedule)AutomaticScheduling.CreateJobSchedule(Period.Monthly, 0, 0);
            Assert.Equal(new[] { 1, 1, 3 }, new[] { monthly.BeginDay, monthly.EndDay, monthly.BeginHour });
            monthly = (SPMonthlySchedule)AutomaticScheduling.CreateJobSchedule(Period.Monthly, 2, 9);
            Assert.Equal(new[] { 2, 9 }, new[] { monthly.BeginDay, monthly.EndDay });
            // Yearly with no bounds defaults to January 1 at both ends. Given values are used as
            // months, so 3 and 6 become BeginMonth and EndMonth.
            var yearly = (SPYearlySchedule)AutomaticScheduling.CreateJobSchedule(Period.Yearly, 0, 0);
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { yearly.BeginMonth, yearly.EndMonth, yearly.BeginDay, yearly.EndDay });
            yearly = (SPYearlySchedule)AutomaticScheduling.CreateJobSchedule(Period.Yearly, 3, 6);
            Assert.Equal(new[] { 3, 6 }, new[] { yearly.BeginMonth, yearly.EndMonth });
        }

        /// <summary>
        /// Day numbers run 1 to 7 with 7 as Sunday, unlike DayOfWeek, where Sunday is 0.
        /// </summary>
        [Theory]
        [InlineData(1, DayOfWeek.Monday)]
        [InlineData(6, DayOfWeek.Saturday)]
        [InlineData(7, DayOfWeek.Sunday)]
        public void WeeklySchedule_MapsOneToSevenFromMondayToSunday(int day, DayOfWeek expected)
        {
            var weekly = (SPWeeklySchedule)AutomaticScheduling.CreateJobSchedule(Period.Weekly, day, day);
            Assert.Equal(expected, weekly.BeginDayOfWeek);
            Assert.Equal(expected, weekly.EndDayOfWeek);
        }
    }
}
