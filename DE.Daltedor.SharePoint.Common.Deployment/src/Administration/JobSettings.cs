/*
 * Serializable description of a job: its type, name, display title and site URL, plus two
 * collections keyed by name, one for job parameters and one for scheduling information.
 */
using System;
using System.Xml.Serialization;

namespace DE.Daltedor.SharePoint.Common.Deployment.Administration
{
    [Serializable]
    public class JobSettings
    {
        public string JobType { get; set; }

        public string JobName { get; set; }

        public string JobDisplayTitle { get; set; }

        public string SiteUrl { get; set; }

        private JobParameterCollection _parameters;
        public JobParameterCollection Parameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                _parameters = value;
            }
        }

        private JobParameterCollection _schedulingInformation;
        public JobParameterCollection SchedulingInformation
        {
            get
            {
                return _schedulingInformation;
            }
            set
            {
                _schedulingInformation = value;
            }
        }

        /// <summary>
        /// Creates both collections empty so callers can add entries straight away without null
        /// checks, though the public setters can still replace them, even with null.
        /// </summary>
        public JobSettings()
        {
            this.Parameters = new JobParameterCollection();
            this.SchedulingInformation = new JobParameterCollection();
        }
    }
}
