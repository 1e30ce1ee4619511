// Stand-in for InfoPath Forms Services' administration classes, written for this project. The
// registered form templates are kept in formtemplates.xml below the stand-in's state folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.SharePoint;

namespace Microsoft.Office.InfoPath.Server.Administration
{
    public class FormsService
    {
        public FormTemplateCollection FormTemplates { get { return new FormTemplateCollection(); } }
    }

    public class FormTemplate
    {
        /// <summary>The full path of the .xsn file.</summary>
        [XmlAttribute] public string File;
        [XmlAttribute] public string Name;
        [XmlAttribute] public string FeatureFolder;
        [XmlAttribute] public int Upgrades;
    }

    [XmlRoot("FormTemplates")]
    public class FormTemplateData
    {
        [XmlElement("FormTemplate")] public List<FormTemplate> Templates = new List<FormTemplate>();
    }

    public class FormTemplateCollection
    {
        public enum UpgradeType
        {
            Default,
            Force
        }

        private static string StatePath { get { return Path.Combine(StubState.Root, "formtemplates.xml"); } }

        /// <summary>The registered template of that file, or null.</summary>
        public FormTemplate ItemFromFile(string solutionFilePath)
        {
            string file = Path.GetFullPath(solutionFilePath);
            return StubState.Load<FormTemplateData>(StatePath).Templates.Find(t => t.File == file);
        }

        public void UpgradeFormTemplate(string solutionFilePath, UpgradeType upgradeType)
        {
            FormTemplateData data = StubState.Load<FormTemplateData>(StatePath);
            string file = Path.GetFullPath(solutionFilePath);
            data.Templates.Find(t => t.File == file).Upgrades++;
            StubState.Save(StatePath, data);
        }

        /// <summary>Registers the template of the file for the feature, in place of an earlier registration.</summary>
        public static void RegisterFormTemplate(string solutionFilePath, SPFeatureDefinition featureDefinition, bool overwrite)
        {
            FormTemplateData data = StubState.Load<FormTemplateData>(StatePath);
            string file = Path.GetFullPath(solutionFilePath);
            data.Templates.RemoveAll(t => t.File == file);
            data.Templates.Add(new FormTemplate { File = file, Name = Path.GetFileName(file), FeatureFolder = featureDefinition.RootDirectory });
            StubState.Save(StatePath, data);
        }
    }

    public class XsnFeatureReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Registers each .xsn file of the folder that the feature property
        /// InfoPathFormsFeatureRelativeDirectory names (its folder part, below the feature folder).
        /// </summary>
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
            string relative = properties.Feature.Properties["InfoPathFormsFeatureRelativeDirectory"].Value.Replace('\\', '/');
            string folder = Path.Combine(properties.Definition.RootDirectory, Path.GetDirectoryName(relative));
            foreach (string file in Directory.GetFiles(folder, "*.xsn"))
                FormTemplateCollection.RegisterFormTemplate(file, properties.Definition, true);
        }
    }
}
