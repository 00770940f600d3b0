namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Environment
{
    /// <summary>
    /// Using this interface it is able to check if a module uses specific list settings
    /// if so default values will be returned.
    /// </summary>
    public interface IFeatureSettings
    {
        /// <summary>
        /// This Method will check if a specific list is avaiable
        /// and use its values instead of the default value
        /// </summary>
        /// <param name="groupName">List with feature that are grouped together</param>
        /// <param name="featureName">feature that settings should be used</param>
        /// <param name="defaultValue">Value that should be returned if nothing was found in the list</param>
        /// <returns>Setting check status</returns>
        bool GetFeatureSettingValue(string groupName, string featureName, bool defaultValue);
    }
}
