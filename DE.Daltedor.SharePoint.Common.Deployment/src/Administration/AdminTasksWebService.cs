/*
 * Exposes script-callable web service operations that create, delete and look up timer job
 * definitions on a site's web application, and that apply configuration modifications from a file
 * under the SharePoint setup folder to a web. CreateJob builds the job by reflection, schedules it
 * through AutomaticScheduling, copies its parameters into the job's property bag and saves it. The
 * methods share no state; each opens and disposes its own SPSite.
 */
using System;
using System.IO;
using System.Web.Script.Services;
using System.Web.Services;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;

namespace DE.Daltedor.SharePoint.Common.Deployment.Administration {
    [WebService(Namespace="http://daltedor/2009/12/WebServices/1.0/AdminTasksWebService")]
    [WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1)]
    [ScriptService]
    public class AdminTasksWebService : WebService {
        public const string AdminTaskWebServiceUrl = "../_vti_bin/AdminTasksWebService.asmx";
        
        /// <summary>
        /// Creates the job.
        /// </summary>
        /// <param name="jobSettings">The job settings.</param>
        [WebMethod]
        public void CreateJob(JobSettings jobSettings) {
            using(var site = new SPSite(jobSettings.SiteUrl)) {
                var parameters = new object[] { jobSettings.JobName, site.WebApplication };
                // If the type name cannot be resolved or the type does not derive from
                // SPJobDefinition, the call returns without creating anything or reporting an
                // error.
                var jobType = Type.GetType(jobSettings.JobType);
                if(jobType == null || !typeof(SPJobDefinition).IsAssignableFrom(jobType)) {
                    return;
                }
                // The job type needs a public constructor taking the job name and an
                // SPWebApplication, matching the parameters array above; Activator throws
                // otherwise.
                var job = Activator.CreateInstance(jobType, parameters) as SPJobDefinition;
                if(job != null) {
                    // The duration must be the exact name of a Period member, and start and end
                    // must parse as integers; otherwise this throws before Update, so no job is
                    // saved.
                    var duration = (Period)Enum.Parse(typeof(Period), jobSettings.SchedulingInformation["AutomaticSchedulingDuration"].Value);
                    job.Schedule = AutomaticScheduling.CreateJobSchedule(duration, Int32.Parse(jobSettings.SchedulingInformation["AutomaticSchedulingStart"].Value), Int32.Parse(jobSettings.SchedulingInformation["AutomaticSchedulingEnd"].Value));
                    foreach(var item in jobSettings.Parameters) {
                        job.Properties.Add(item.Name, item.Value);
                    }
                    job.Update();
                }
            }
        }

        /// <summary>
        /// Deletes the job.
        /// </summary>
        /// <param name="jobName">Name of the job.</param>
        /// <param name="siteId">The site id.</param>
        [WebMethod]
        public void DeleteJob(string jobName, string siteId) {
            // siteId must be a GUID string; new Guid throws a FormatException otherwise.
            using(var site = new SPSite(new Guid(siteId))) {
                foreach(var jobDefinition in site.WebApplication.JobDefinitions) {
                    if(jobDefinition.Name == jobName) {
                        jobDefinition.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether a job is defined or not.
        /// </summary>
        /// <param name="jobName">Name of the job.</param>
        /// <param name="siteId">The site id.</param>
        /// <returns></returns>
        [WebMethod]
        public bool IsJobDefined(string jobName, string siteId) {
            using(var site = new SPSite(new Guid(siteId))) {
                var webApplication = site.WebApplication;
                foreach(var jobDefinition in webApplication.JobDefinitions) {
                    if(jobDefinition.Name.Equals(jobName)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Modifies the web config.
        /// </summary>
        /// <param name="configurationPath">The configuration path, inside the SharePoint setup folder (relative to it or rooted).</param>
        /// <param name="url">The URL.</param>
        /// <param name="removeModifications">True for removing modifications or false to add or modify config elements.</param>
        [WebMethod]
        public void ModifyWebConfig(string configurationPath, string url, bool removeModifications) {
            // The setup path is normalized to end in exactly one separator so the prefix test
            // below matches whole folder names: a path in a sibling folder whose name merely
            // begins with the setup folder's name fails the test.
            var setupPath = Path.GetFullPath(SPUtility.GetGenericSetupPath(String.Empty)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Path.Combine keeps a rooted path unchanged and otherwise appends it to the setup
            // path; GetFullPath then collapses any '..' segments, so the check sees the final
            // location.
            configurationPath = Path.GetFullPath(Path.Combine(setupPath, configurationPath));
            if(!configurationPath.StartsWith(setupPath, StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException("The configuration file must lie inside the SharePoint setup folder.", "configurationPath");
            }
            using(var site = new SPSite(url)) {
                // Strips the site collection URL from the front of url; with url equal to the site
                // URL plus '/sub', partUrl is '/sub', the web's path relative to the site.
                var partUrl = url.Remove(0, site.Url.Length);
                using(var web = site.OpenWeb(partUrl)) {
                    AppConfigModifier.Execute(configurationPath, web, removeModifications, true);
                }
            }
        }
    }
}
