/*
 * Deploys InfoPath .xsn form templates, either through the InfoPath feature receiver's install
 * step or by registering or upgrading the template in the farm's forms service.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.Office.InfoPath.Server.Administration;

namespace DE.Daltedor.SharePoint.Common.Deployment.FileExtensionActions
{
    [SupportedFileExtension(".xsn", false)]
    public sealed class XsnFileExtensionAction : IFileExtensionAction
    {
        public XsnFileExtensionAction()
        {
        }

        public SPFeatureReceiverProperties FeatureReceiverProperties { get; set; }

        public void ExecuteAction(string filePath)
        {
            XsnFeatureReceiver xsnFeatureReceiver = new XsnFeatureReceiver();
            // Adds a feature property built from the given path with a fixed suffix, then runs the
            // install step on the same properties; FeatureReceiverProperties must be set first.
            FeatureReceiverProperties.Feature.Properties.Add(new SPFeatureProperty("InfoPathFormsFeatureRelativeDirectory", filePath + "\\+.xsn"));
            xsnFeatureReceiver.FeatureInstalled(FeatureReceiverProperties);
        }

        public void ExecuteAction(Item itemDefinition, SPFile file)
        {
            FormsService infoPathService = SPFarm.Local.Services.GetValue<FormsService>();
            // The template path is the item's relative Path under the feature definition's root
            // directory.
            string xsnFilePath = System.IO.Path.Combine(FeatureReceiverProperties.Definition.RootDirectory, itemDefinition.Path);
            FormTemplate formTemplate = infoPathService.FormTemplates.ItemFromFile(xsnFilePath);
            // A template the forms service already knows is force-upgraded, and any other is
            // registered against the feature definition.
            if (formTemplate != null)
                infoPathService.FormTemplates.UpgradeFormTemplate(xsnFilePath, FormTemplateCollection.UpgradeType.Force);
            else
                FormTemplateCollection.RegisterFormTemplate(xsnFilePath, FeatureReceiverProperties.Definition, true);
        }
    }
}
