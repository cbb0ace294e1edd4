namespace DBEngineInternal.Properties
{
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.0.1.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default => _default;

        public Settings()
        {
        }

        private static Settings _default = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));
    }
}
