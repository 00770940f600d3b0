/*
 * Enumerates kinds of package artifacts, from libraries and firmware to help pieces; with no XML
 * attributes, XmlSerializer writes the member names.
 */
namespace JaldeMex.Installer.Manifest.ValviliaPackage
{
    public enum ArtifactType
    {
        /// <summary>
        /// Unknown is the zero value, so an unset ArtifactType field reads as Unknown.
        /// </summary>
        Unknown,
        Library,
        DeviceDescription,
        Firmware,
        OnlineHelpFile,
        ProjectTemplate,
        Example,
        PublicDocument,
        EdesignRuleAssembly,
        EdesignModuleDescription,
        SmartTemplatePlugin,
        SmartTemplateCommon,
        SmartTemplateModule,
        Generic,
        FileStore,
        DynamicForm,
        DynamicModule,
        AfterEffects,
        HelpdModule,
        HelpIndex,
        HelpDescriptor,
        HelpImage,
        HelpCSS,
        HelpTopic,
        HelpTranslation,
        HelpContent
    }
}
