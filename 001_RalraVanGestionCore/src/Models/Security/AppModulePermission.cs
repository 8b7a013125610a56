/*
 * Bindable pairing of an app module with whether access is granted, raising MvvmCross change
 * notifications. AppModuleDescription is not stored; it is recomputed from the enum's
 * GetDescription extension on every read.
 */
using MvvmCross.ViewModels;
using RalraVan.Gestion.Core.Enums;
using RalraVan.Gestion.Core.Extensions;

namespace RalraVan.Gestion.Core.Models.Security
{
    public class AppModulePermission : MvxNotifyPropertyChanged
    {
        private AppModuleNames _appModule;
        public AppModuleNames AppModule
        {
            get
            {
                return _appModule;
            }
            set
            {
                if(_appModule != value)
                {
                    _appModule = value;
                    // The description is derived from AppModule, so without this notification
                    // bound views would keep showing the old description text.
                    RaisePropertyChanged(() => AppModuleDescription);
                    RaisePropertyChanged(() => AppModule);                    
                }
            }
        }

        private bool _hasAccess;
        public bool HasAccess
        {
            get
            {
                return _hasAccess;
            }
            set
            {
                if(_hasAccess != value)
                {
                    // SetProperty raises the change notification; the surrounding check means an
                    // unchanged value triggers nothing.
                    SetProperty<bool>(ref _hasAccess, value);                 
                }
            }
        }

        public string AppModuleDescription { get { return AppModule.GetDescription(); } }
    }
}
