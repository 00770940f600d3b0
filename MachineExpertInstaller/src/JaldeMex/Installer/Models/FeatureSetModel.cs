/*
 * Wraps a SetInfoDto from the engine facade as a bindable feature-set item. The constructor copies
 * the DTO's fields once and builds ViewContent, a flat list of display strings. IsChecked,
 * IsUninstall, IsInstall and BackgroundColor raise change notifications through the base class, so
 * bound views update when they are set later. The other properties are plain auto-properties and
 * notify nothing.
 */
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Utilities;
using JaldeMex.Installer.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace JaldeMex.Installer.Models
{
    public class FeatureSetModel : ViewModelBase
    {
        /// <summary>
        /// Values are copied when the model is built, so later changes to the DTO do not show up
        /// here. The BackgroundColor cast throws InvalidCastException if the DTO holds a brush that
        /// is not a SolidColorBrush.
        /// </summary>
        public FeatureSetModel(SetInfoDto setInfoDto)
        {
            Description = setInfoDto.Description;
            ShortDescription = setInfoDto.ShortDescription;
            InstallationStatus = setInfoDto.InstallationStatus;
            ComponentNameList = setInfoDto.ComponentNameList;
            RequiredComponentList = setInfoDto.RequiredComponentList;
            Visibility = setInfoDto.Visibility;
            Name = setInfoDto.Name;
            // A set whose status is Installed starts both checked and marked Installed. Any other
            // status starts unchecked and not installed.
            IsChecked = InstallationStatus == InstallationStatus.Installed;
            Installed = InstallationStatus == InstallationStatus.Installed;
            // This writes the backing field directly, so no IsUninstall notification is raised
            // here, unlike IsInstall on the next line, which goes through its setter.
            _isUninstall = setInfoDto.IsUnInstall;
            IsInstall = setInfoDto.IsInstall;
            _backgroundColor = (SolidColorBrush)setInfoDto.BackgroundColor;
            IsLicenseSet = setInfoDto.IsLicenseSet;
            // ViewContent holds the description first, then the component names, then the required
            // components' names. For example, a description, two components and one required
            // component give four entries. A null part is skipped.
            ViewContent = new ObservableCollection<string>();

            if (Description != null)
            {
                ViewContent.Add(Description);
            }

            if (ComponentNameList != null)
            {
                foreach (string component in ComponentNameList)
                {
                    ViewContent.Add(component);
                }
            }

            if (RequiredComponentList != null)
            {
                foreach (string component in RequiredComponentList.Select(x => x.Name))
                {
                    ViewContent.Add(component);
                }
            }
        }

        public string Description { get; set; }
        public string ShortDescription { get; set; }
        public InstallationStatus InstallationStatus { get; set; }
        public IReadOnlyCollection<string> ComponentNameList { get; set; }
        /// <summary>
        /// Only the constructor fills this, and replacing the whole collection raises no
        /// notification.
        /// </summary>
        public ObservableCollection<string> ViewContent { get; set; }
        public IReadOnlyCollection<ComponentInfoDto> RequiredComponentList { get; set; }
        public bool Visibility { get; set; }
        public string Name { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        public bool WasSelected { get; set; }
        public bool Installed { get; set; }

        public bool IsUninstall
        {
            get { return _isUninstall; }
            set
            {
                _isUninstall = value;
                RaisePropertyChanged("IsUninstall");
            }
        }

        public bool IsInstall
        {
            get { return _isInstall; }
            set
            {
                _isInstall = value;
                RaisePropertyChanged("IsInstall");
            }
        }

        public SolidColorBrush BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                RaisePropertyChanged("BackgroundColor");
            }
        }

        public bool IsLicenseSet { get; set; }

        private bool _isChecked;
        private bool _isUninstall;
        private bool _isInstall;
        private SolidColorBrush _backgroundColor;
    }
}
