// Stand-in for the contracts of the CAFE client host: services, modules, content (categories,
// registered views, content groups and views), commands, menus, toolbars, access and connection
// behaviours and help. The working host behind them is in CafeLibrary.cs.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PELMEDEX.Cafe.Interface.Access;
using PELMEDEX.Cafe.Interface.Commands;
using PELMEDEX.Cafe.Interface.Content;
using PELMEDEX.Cafe.Interface.Services;
using PELMEDEX.Documentation;
using PELMEDEX.IceLib.Connection;

namespace PELMEDEX.Cafe.Categories.Interface
{
    /// <summary>
    /// Declares the contracts that modules code against: a type-keyed service registry, module
    /// descriptions that create and run an initializer, content categories, registered views,
    /// content groups and views, commands, toolbars and menus. ServicesManager is the state they
    /// share; the host fills it, and HelpUtilities, ConnectionBehaviors and AccessBehaviors read
    /// from it, treating a missing service as no help shown, not connected or access denied. A
    /// ContentViewBehavior wraps a delegate that returns null while content may show, or else a
    /// reason string. ConnectionBehaviors looks its service up on every check, but AccessBehaviors
    /// starts its monitor only once, when it is created, so IAccessService must be registered
    /// before then.
    /// </summary>
    public enum BrandedProducts
    {
        InteractionQualityManager
    }
}

namespace PELMEDEX.Cafe.Interface
{
    public interface ICafeModule
    {
        string Id { get; }
        string Title { get; }
    }

    public interface IReceiveInterface<T>
    {
        void ReceiveInterface(T receivedInterface);
    }

    public class CafeEventArgs<T> : EventArgs
    {
        public CafeEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }

    /// <summary>Host tracing needs no setup here: tracers write to stderr from the first call.</summary>
    public static class CafeTracing
    {
        public static void Init()
        {
        }
    }
}

namespace PELMEDEX.Cafe.Interface.Services
{
    /// <summary>The host's service registry: the host registers each service once, modules get them by type.</summary>
    public static class ServicesManager
    {
        static readonly System.Collections.Generic.Dictionary<Type, object> _services = new System.Collections.Generic.Dictionary<Type, object>();

        public static void Register<T>(T service)
        {
            lock (_services)
            {
                _services[typeof(T)] = service;
            }
        }

        public static void Clear()
        {
            lock (_services)
            {
                _services.Clear();
            }
        }

        /// <summary>Null when the host offers no such service.</summary>
        public static T Get<T>()
        {
            lock (_services)
            {
                object service;
                return _services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
            }
        }

        /// <summary>The flag asks for the service to be there; a missing one throws.</summary>
        public static T Get<T>(bool required)
        {
            T service = Get<T>();
            if (required && service == null)
                throw new InvalidOperationException(typeof(T).Name + " is not registered");
            return service;
        }
    }//end of class ServicesManager
}

namespace PELMEDEX.Cafe.Interface.Modules
{
    public interface ICafeModuleInitializer
    {
        void Initialize();
    }
}

namespace PELMEDEX.Cafe.Library.Modules
{
    /// <summary>What the host reads from a module assembly: its title, description and icon, and how to start it.</summary>
    public abstract class CafeModuleInfo
    {
        protected CafeModuleInfo(string title, string description, Icon icon)
        {
            Title = title;
            Description = description;
            Icon = icon;
        }

        public string Title { get; private set; }
        public string Description { get; private set; }
        public Icon Icon { get; private set; }

        public abstract void Load();
    }

    public class CafeModuleInfo<T> : CafeModuleInfo where T : PELMEDEX.Cafe.Interface.Modules.ICafeModuleInitializer, new()
    {
        public CafeModuleInfo(string title, string description, Icon icon) : base(title, description, icon)
        {
        }

        /// <summary>Creates the module's initializer and runs it.</summary>
        public override void Load()
        {
            new T().Initialize();
        }
    }
}

namespace PELMEDEX.Cafe.Interface.Application
{
    public interface IApplicationService
    {
        IRegisteredModules RegisteredModules { get; }
        event EventHandler<CancelEventArgs> Closing;
    }

    public interface IRegisteredModules
    {
        PELMEDEX.Cafe.Interface.ICafeModule Register(string moduleId, string title, string description, Icon icon);
    }

    public interface ICultureService
    {
        CultureInfo ApplicationUICulture { get; }
    }

    /// <summary>The host's help viewer.</summary>
    public interface IHelpService
    {
        bool ShowTopic(IHelpTopicReference topic);
    }

    public static class HelpUtilities
    {
        public static bool ShowTopicReference(IHelpTopicReference topic)
        {
            IHelpService help = ServicesManager.Get<IHelpService>();
            return topic != null && help != null && help.ShowTopic(topic);
        }
    }
}

namespace PELMEDEX.Cafe.Interface.Navigation
{
    public interface INavigationService
    {
    }
}

namespace PELMEDEX.Cafe.Interface.Tasks
{
    public interface ITaskService
    {
    }
}

namespace PELMEDEX.Cafe.Interface.Connection
{
    public interface IICSessionService
    {
        Session Session { get; }
        bool IsConnected { get; }
    }

    public static class ConnectionBehaviors
    {
        public static IContentViewBehavior ContentUnavailableWhenDisconnected()
        {
            return new ContentViewBehavior(() =>
            {
                IICSessionService sessionService = ServicesManager.Get<IICSessionService>();
                return sessionService != null && sessionService.IsConnected ? null : "Not connected to the server.";
            });
        }
    }
}

namespace PELMEDEX.Cafe.Interface.Access
{
    public class LicenseAccessDescriptor
    {
        public LicenseAccessDescriptor(string license)
        {
            License = license;
        }

        public string License { get; private set; }
    }

    public interface IAccessMonitor
    {
        bool IsAccessAvailable { get; }
        event EventHandler AccessAvailabilityChanged;
    }

    public interface IAccessService
    {
        IAccessMonitor StartMonitoringAccess(LicenseAccessDescriptor descriptor);
    }

    public static class AccessBehaviors
    {
        public static IContentViewBehavior ViewContentsUnavailableWhenAccessDenied(LicenseAccessDescriptor descriptor)
        {
            IAccessService accessService = ServicesManager.Get<IAccessService>();
            IAccessMonitor monitor = accessService != null ? accessService.StartMonitoringAccess(descriptor) : null;
            return new ContentViewBehavior(() => monitor != null && monitor.IsAccessAvailable ? null : "Access denied: no " + descriptor.License + " license.");
        }
    }
}

namespace PELMEDEX.Cafe.Interface.Content
{
    public interface IContentViewBehavior
    {
        /// <summary>Why the view's content is unavailable now, or null when this behaviour allows it.</summary>
        string UnavailableReason();
    }

    public class ContentViewBehavior : IContentViewBehavior
    {
        readonly Func<string> _reason;

        public ContentViewBehavior(Func<string> reason)
        {
            _reason = reason;
        }

        public string UnavailableReason()
        {
            return _reason();
        }
    }

    public enum ContentAvailabilityState
    {
        Available,
        Unavailable
    }

    public class ContentAvailability
    {
        public ContentAvailability(ContentAvailabilityState state, string unavailableDescription)
        {
            State = state;
            UnavailableDescription = unavailableDescription;
        }

        public static ContentAvailability Available { get { return new ContentAvailability(ContentAvailabilityState.Available, null); } }
        public ContentAvailabilityState State { get; private set; }
        public string UnavailableDescription { get; private set; }
    }

    public class ContentAssociation
    {
        public static ContentAssociation All()
        {
            return new ContentAssociation();
        }
    }

    public static class ContentBehaviors
    {
        public static ICommandItemBehavior AssociatedWithActiveContentView()
        {
            return new AssociatedWithActiveContentViewBehavior();
        }
    }

    /// <summary>The command acts on the active content view, through its commands provider.</summary>
    public class AssociatedWithActiveContentViewBehavior : ICommandItemBehavior
    {
    }

    /// <summary>A saved view: its id and what the view put into its persistable state.</summary>
    [Serializable]
    public class ContentViewState
    {
        readonly System.Collections.Generic.Dictionary<string, object> _values;

        public ContentViewState(string id, System.Collections.Generic.Dictionary<string, object> values)
        {
            Id = id;
            _values = values;
        }

        public string Id { get; private set; }

        /// <summary>Null for a key that was not saved.</summary>
        public object this[string key]
        {
            get
            {
                object value;
                return _values.TryGetValue(key, out value) ? value : null;
            }
        }
    }

    public interface IPersistableViewState
    {
        event EventHandler<CancelEventArgs> Persisting;
        object this[string key] { set; }
    }

    public interface IContentViewStatus
    {
        ContentAvailability ContentAvailability { get; set; }
    }

    public interface IContentViewSupportedOperations
    {
        IContextSensitiveCommandsProvider ContextSensitiveCommands { set; }
    }

    public interface IContentView
    {
        event EventHandler Closed;
        event EventHandler Changed;
        T GetView<T>();
        IPersistableViewState PersistableViewState { get; }
        IContentViewStatus Status { get; }
        IContentViewSupportedOperations SupportedOperations { get; }
        IHelpTopicReference HelpTopic { set; }
        string UserTitle { get; }
        string Title { get; set; }
        void ApplyBehavior(IContentViewBehavior behavior);
        void Show();
    }

    public interface IContentViews
    {
        bool TryGetValue(string viewId, out IContentView contentView);
        IContentView AddNew(IRegisteredView registeredView, string viewId, string title, string description, Icon icon, object tag, Control view);
    }

    public interface IContentGroup
    {
        IContentViews Views { get; }
    }

    public interface IContentViewFactory
    {
        bool TryCreate(IContentGroup contentGroup, ContentViewState viewState, out IContentView createdView);
    }

    public interface IRegisteredCategory
    {
        string Id { get; }
        string Title { get; }
    }

    public interface IRegisteredCategories
    {
        IRegisteredCategory Register(PELMEDEX.Cafe.Interface.ICafeModule module, string categoryId, string title, string description, Icon icon, object parent);
    }

    public interface IRegisteredContentViewFactories
    {
        void Register(PELMEDEX.Cafe.Interface.ICafeModule module, IContentViewFactory factory);
    }

    public interface IRegisteredView
    {
        string Id { get; }
        bool CreateViewEnabled { set; }
        event EventHandler<PELMEDEX.Cafe.Interface.CafeEventArgs<IContentGroup>> CreateView;
    }

    public interface IRegisteredViews
    {
        bool TryGetValue(string viewId, out IRegisteredView registeredView);
        IRegisteredView Register(PELMEDEX.Cafe.Interface.ICafeModule module, IRegisteredCategory category, PELMEDEX.Cafe.Categories.Interface.BrandedProducts product,
            string viewId, string title, string description, Icon icon, object tag, ContentAssociation contentAssociation);
    }

    public interface IContentSpaceService
    {
        IRegisteredCategories RegisteredCategories { get; }
        IRegisteredContentViewFactories RegisteredContentViewFactories { get; }
        IRegisteredViews RegisteredViews { get; }
    }
}

namespace PELMEDEX.Cafe.Interface.Commands
{
    public enum CommandState
    {
        Default,
        Disabled
    }

    public interface ICommandItemBehavior
    {
    }

    public interface ICommandItem
    {
        string Name { get; }
        CommandState State { get; }
        void ApplyBehavior(ICommandItemBehavior behavior);
    }

    public interface ICommandItems
    {
        ICommandItem Create(string commandId, string title, string description);
    }

    public class CommandNameCollection : Collection<string>
    {
    }

    public interface IContextSensitiveCommandsProvider
    {
        bool CanExecute(string commandName);
        void Execute(string commandName, object context);
        string MenuTitleOverride { get; }
        CommandNameCollection SupportedCommandNames { get; }
    }

    public class SitePosition
    {
        SitePosition(bool atStart)
        {
            AtStart = atStart;
        }

        public bool AtStart { get; private set; }

        public static SitePosition Start() { return new SitePosition(true); }
        public static SitePosition After() { return new SitePosition(false); }
    }

    public interface IToolBarItems
    {
        void CreateButton(ICommandItem commandItem);
    }

    public interface IToolBar
    {
        IToolBarItems Items { get; }
    }

    public interface IToolBarSiteItems
    {
        bool Contains(string id);
        IToolBar CreateToolBar(string id, string title, SitePosition position);
    }

    public interface IToolBarManager
    {
        IToolBarSiteItems SiteItems { get; }
    }

    public interface ICommandManagerService
    {
        event EventHandler RegisterSiteItems;
        ICommandItems Commands { get; }
        IToolBarManager ToolBar { get; }
    }
}

namespace PELMEDEX.Cafe.Interface.Commands.Standard
{
    public interface IMenuItems
    {
        void CreateMenuItem(ICommandItem commandItem, SitePosition position);
    }

    public interface IMenuSiteItem
    {
        IMenuItems Items { get; }
    }

    public interface ICafeMenu
    {
        IMenuSiteItem SiteItem { get; }
    }

    /// <summary>The host's standard menus; the host that starts sets them.</summary>
    public static class CafeMenus
    {
        public static ICafeMenu ActiveView { get; set; }
    }
}
