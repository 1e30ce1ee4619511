/*
 * Reads a list of web.config changes from an XML file and adds them to, or removes them from, the
 * web application that owns a SharePoint web. Both static Execute overloads build an instance and
 * call the private Execute. That method deserializes the file, resolves the web, and runs Modify
 * under elevated privileges. Modify queues each entry as an SPWebConfigModification, saves the web
 * application, then pushes the changes to the servers.
 */
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Permissions;
using System.Xml;
using System.Diagnostics.CodeAnalysis;

[assembly: SharePointPermission(SecurityAction.RequestMinimum, ObjectModel = true)]
namespace DE.Daltedor.SharePoint.Common.Deployment
{
	public class AppConfigModifier
	{
		private readonly SPFeatureReceiverProperties _receiverProperties;
		private readonly string _appConfigModificationsXmlPath;
		private readonly bool _removeModifications;
		private readonly bool _deleteHttpContextBeforeUpdate;
		/// <summary>
		/// When null, the target web is taken from the feature's parent instead.
		/// </summary>
		private SPWeb _web;

        /// <summary>
        /// The feature-receiver path never sets _deleteHttpContextBeforeUpdate, so it stays false
        /// here.
        /// </summary>
        private AppConfigModifier(string appConfigModificationsXmlPath, SPFeatureReceiverProperties receiverProperties,
			bool removeModifications)
		{
			_web = null;
			_appConfigModificationsXmlPath = appConfigModificationsXmlPath;
			_receiverProperties = receiverProperties;
			_removeModifications = removeModifications;
		}

		private AppConfigModifier(string appConfigModificationsXmlPath, SPWeb web,
			bool removeModifications, bool deleteHttpContextBeforeUpdate)
		{
			_appConfigModificationsXmlPath = appConfigModificationsXmlPath;
			_web = web;
			_removeModifications = removeModifications;
			_deleteHttpContextBeforeUpdate = deleteHttpContextBeforeUpdate;
		}

		private void Execute()
		{
            var xmlSerializer = new XmlSerializer(typeof(AppConfigModifications));
            AppConfigModifications modifications = null;
            // The stream is closed in the finally block even when deserialization throws; the
            // exception still propagates.
            var xmlStream = File.OpenRead(_appConfigModificationsXmlPath);
            try
			{
				modifications = (AppConfigModifications)xmlSerializer.Deserialize(xmlStream);
			}
			finally
			{
				xmlStream.Close();
			}
            SPWeb curWeb = _web ?? DeploymentHelper.GetWeb(_receiverProperties.Feature.Parent);
			// Only the IDs go into the delegate, because the site and web are reopened there so
			// they carry the elevated identity.
			Guid curWebId = curWeb.ID;
			Guid curSiteId = curWeb.Site.ID;

			SPSecurity.RunWithElevatedPrivileges(delegate
				{
					using (var elevatedSite = new SPSite(curSiteId))
					{
						var elevatedWeb = elevatedSite.OpenWeb(curWebId);
						Trace.WriteLine("Begin RunWithElevatedPriviliges");
						Modify(elevatedWeb, modifications);
						Trace.WriteLine("End RunWithElevatedPriviliges");
					}
				});
		}

		/// <summary>
		/// Builds one SPWebConfigModification per entry and either removes or adds all of them,
		/// based on the same flag.
		/// </summary>
		public void Modify(SPWeb featureWeb, AppConfigModifications modifications)
		{
            SPWebApplication webApplication = featureWeb.Site.WebApplication;
            foreach (AppConfigModification appConfigModification in modifications.Modifications)
			{
                // For Value, XmlValue wins and its OuterXml loses its own xmlns declaration.
                // Otherwise TextValue loses its newlines and is trimmed, so "\n  abc \n" becomes
                // "abc". If neither is set, the value is empty.
                SPWebConfigModification webConfigModification =
					new SPWebConfigModification(appConfigModification.Name, appConfigModification.XPath)
					{
						Owner = appConfigModification.Owner,
						Sequence = appConfigModification.Sequence,
						Type = appConfigModification.Type,
						Value =
							appConfigModification.XmlValue != null
								? appConfigModification.XmlValue.OuterXml.Replace(
									"xmlns=\"" + appConfigModification.XmlValue.NamespaceURI + "\"", "")
								: !(string.IsNullOrEmpty(appConfigModification.TextValue))
									? appConfigModification.TextValue.Replace("\n", "").Trim()
									: string.Empty
                    };
				if (_removeModifications)
					webApplication.WebConfigModifications.Remove(webConfigModification);
				else
					webApplication.WebConfigModifications.Add(webConfigModification);
			}
			// Clearing HttpContext.Current affects the rest of the current request on this thread,
			// not just this call.
			if (_deleteHttpContextBeforeUpdate) HttpContext.Current = null;
            // The changed modification list is saved first, so that pushing applies it.
            webApplication.Update(true);
			try
			{
                webApplication.WebService.ApplyWebConfigModifications();
			}
            catch (Exception exception)
			{
				// Logs the message under this category, then rethrows with the original stack
				// trace.
				Trace.WriteLine(exception.Message, "AppConfigModifier:Modify");
				throw;
			}
		}

        /// <summary>
        /// Entry point for feature receivers; the target web comes from the feature's parent.
        /// </summary>
        public static void Execute(string appConfigDescriptionXmlPath,
				SPFeatureReceiverProperties receiverProperties, bool removeModifications)
		{
            var appConfigModifier = new AppConfigModifier(appConfigDescriptionXmlPath, receiverProperties,
				removeModifications);
			appConfigModifier.Execute();		
		}

		/// <summary>
		/// Entry point for an explicit web; it can also clear the HTTP context before the update.
		/// </summary>
		public static void Execute(string appConfigDescriptionXmlPath, SPWeb web, bool removeModifications,
			bool deleteHttpContextBeforeUpdate)
		{
            var appConfigModifier = new AppConfigModifier(appConfigDescriptionXmlPath, web, removeModifications,
				deleteHttpContextBeforeUpdate);
			appConfigModifier.Execute();
		}
	}

	[Serializable]
    [XmlRoot(ElementName = "Root", Namespace = "http://daltedor/2009/07/Deployment/1.0/AppConfigModifications", IsNullable = false)]
	[XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/AppConfigModifications")]
	public class AppConfigModifications
	{
		/// <summary>
		/// Maps each repeated AppConfigModification element directly under the root into the array,
		/// with no wrapper element.
		/// </summary>
		[XmlElement("AppConfigModification")]
		public AppConfigModification[] Modifications { get; set; }
	}
}
