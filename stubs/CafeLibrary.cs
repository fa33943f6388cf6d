// Stand-in for the CAFE client host itself: the services behind ServicesManager (application and
// modules, culture, session, access, help, content space, commands, menus and toolbars) and
// CafeHost, which loads a module, connects the session, routes commands to the active view, and
// persists and restores open views. The window that shows all this is stubs/Host.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using PELMEDEX.Cafe.Categories.Interface;
using PELMEDEX.Cafe.Interface;
using PELMEDEX.Cafe.Interface.Access;
using PELMEDEX.Cafe.Interface.Application;
using PELMEDEX.Cafe.Interface.Commands;
using PELMEDEX.Cafe.Interface.Commands.Standard;
using PELMEDEX.Cafe.Interface.Connection;
using PELMEDEX.Cafe.Interface.Content;
using PELMEDEX.Cafe.Interface.Services;
using PELMEDEX.Cafe.Library.Commands;
using PELMEDEX.Cafe.Library.Connection;
using PELMEDEX.Cafe.Library.Content;
using PELMEDEX.Cafe.Library.Modules;
using PELMEDEX.Documentation;
using PELMEDEX.IceLib.Connection;
using PELMEDEX.Recorder.Server;

namespace PELMEDEX.Cafe.Library.Connection
{
    /// <summary>
    /// Implements the host services and CafeHost, which ties them together. The CafeHost
    /// constructor clears ServicesManager and registers fresh services, so only the latest host is
    /// visible to modules; it also makes every session connection change recheck all access
    /// monitors. The expected order is to construct the host, call LoadModules, then call Start,
    /// which connects before modules receive RegisterSiteItems. Execute reaches the active view
    /// only when the command carries an AssociatedWithActiveContentViewBehavior and the view's
    /// provider lists the command's name. Close writes every open view's state with BinaryFormatter
    /// unless a Closing listener cancels, and RestoreViews offers each saved state to the factories
    /// in registration order.
    /// </summary>
    public class CafeSessionService : IICSessionService
    {
        public CafeSessionService(Session session)
        {
            Session = session;
        }

        public Session Session { get; private set; }
        public bool IsConnected { get { return Session.State == ConnectionState.Up; } }
    }

    /// <summary>Each monitor asks the license server again whenever the host rechecks access.</summary>
    public class CafeAccessService : IAccessService
    {
        readonly List<CafeAccessMonitor> _monitors = new List<CafeAccessMonitor>();

        public IAccessMonitor StartMonitoringAccess(LicenseAccessDescriptor descriptor)
        {
            CafeAccessMonitor monitor = new CafeAccessMonitor(descriptor);
            lock (_monitors)
                _monitors.Add(monitor);
            return monitor;
        }

        public void Recheck()
        {
            List<CafeAccessMonitor> monitors;
            lock (_monitors)
                monitors = new List<CafeAccessMonitor>(_monitors);
            foreach (CafeAccessMonitor monitor in monitors)
                monitor.Recheck();
        }
    }//end of class CafeAccessService

    public class CafeAccessMonitor : IAccessMonitor
    {
        readonly LicenseAccessDescriptor _descriptor;

        public CafeAccessMonitor(LicenseAccessDescriptor descriptor)
        {
            _descriptor = descriptor;
        }

        public event EventHandler AccessAvailabilityChanged;

        public bool IsAccessAvailable { get { return LicenseServer.Allows(_descriptor.License); } }

        public void Recheck()
        {
            EventsHelper.Raise(AccessAvailabilityChanged, this, EventArgs.Empty);
        }
    }
}

namespace PELMEDEX.Cafe.Library.Content
{
    public class CafeRegisteredCategory : IRegisteredCategory
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public ICafeModule Module { get; set; }
    }

    public class CafeRegisteredView : IRegisteredView
    {
        bool _createViewEnabled;

        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public Icon Icon { get; set; }
        public IRegisteredCategory Category { get; set; }

        public event EventHandler<CafeEventArgs<IContentGroup>> CreateView;
        public event EventHandler CreateViewEnabledChanged;

        public bool CreateViewEnabled
        {
            get { return _createViewEnabled; }
            set
            {
                _createViewEnabled = value;
                EventsHelper.Raise(CreateViewEnabledChanged, this, EventArgs.Empty);
            }
        }

        /// <summary>What the host's Create view action does; the host offers it only while CreateViewEnabled.</summary>
        public void RaiseCreateView(IContentGroup contentGroup)
        {
            EventsHelper.Raise(CreateView, this, new CafeEventArgs<IContentGroup>(contentGroup));
        }
    }//end of class CafeRegisteredView

    /// <summary>The content space: categories, view factories, registered views and the one content group.</summary>
    public class CafeContentSpace : IContentSpaceService, IRegisteredCategories, IRegisteredContentViewFactories, IRegisteredViews
    {
        public CafeContentSpace()
        {
            Categories = new List<CafeRegisteredCategory>();
            Factories = new List<IContentViewFactory>();
            Views = new List<CafeRegisteredView>();
            ContentGroup = new CafeContentGroup();
        }

        public List<CafeRegisteredCategory> Categories { get; private set; }
        public List<IContentViewFactory> Factories { get; private set; }
        public List<CafeRegisteredView> Views { get; private set; }
        public CafeContentGroup ContentGroup { get; private set; }

        public event EventHandler RegisteredViewsChanged;

        public IRegisteredCategories RegisteredCategories { get { return this; } }
        public IRegisteredContentViewFactories RegisteredContentViewFactories { get { return this; } }
        public IRegisteredViews RegisteredViews { get { return this; } }

        public IRegisteredCategory Register(ICafeModule module, string categoryId, string title, string description, Icon icon, object parent)
        {
            CafeRegisteredCategory category = new CafeRegisteredCategory { Id = categoryId, Title = title, Module = module };
            Categories.Add(category);
            return category;
        }

        public void Register(ICafeModule module, IContentViewFactory factory)
        {
            Factories.Add(factory);
        }

        public bool TryGetValue(string viewId, out IRegisteredView registeredView)
        {
            registeredView = Views.FirstOrDefault(view => view.Id == viewId);
            return registeredView != null;
        }

        public IRegisteredView Register(ICafeModule module, IRegisteredCategory category, BrandedProducts product, string viewId, string title, string description, Icon icon, object tag, ContentAssociation contentAssociation)
        {
            CafeRegisteredView view = new CafeRegisteredView { Id = viewId, Title = title, Description = description, Icon = icon, Category = category };
            Views.Add(view);
            EventsHelper.Raise(RegisteredViewsChanged, this, EventArgs.Empty);
            return view;
        }

        /// <summary>Offers a saved view to each registered factory until one takes it.</summary>
        public IContentView Restore(ContentViewState state)
        {
            foreach (IContentViewFactory factory in Factories)
            {
                IContentView view;
                if (factory.TryCreate(ContentGroup, state, out view))
                    return view;
            }
            return null;
        }
    }//end of class CafeContentSpace

    public class CafeContentGroup : IContentGroup, IContentViews
    {
        public CafeContentGroup()
        {
            Items = new List<CafeContentView>();
        }

        public List<CafeContentView> Items { get; private set; }
        public CafeContentView ActiveView { get; private set; }

        public event EventHandler<CafeEventArgs<CafeContentView>> ViewAdded;
        public event EventHandler<CafeEventArgs<CafeContentView>> ViewRemoved;
        public event EventHandler ActiveViewChanged;

        public IContentViews Views { get { return this; } }

        public bool TryGetValue(string viewId, out IContentView contentView)
        {
            contentView = Items.FirstOrDefault(view => view.Id == viewId);
            return contentView != null;
        }

        /// <summary>Adds the view, then hands it its content view when it asks for one.</summary>
        public IContentView AddNew(IRegisteredView registeredView, string viewId, string title, string description, Icon icon, object tag, Control view)
        {
            CafeContentView contentView = new CafeContentView(this, viewId, registeredView, title, description, icon, view);
            Items.Add(contentView);
            IReceiveInterface<IContentView> receiver = view as IReceiveInterface<IContentView>;
            if (receiver != null)
                receiver.ReceiveInterface(contentView);
            EventsHelper.Raise(ViewAdded, this, new CafeEventArgs<CafeContentView>(contentView));
            return contentView;
        }

        internal void Activate(CafeContentView view)
        {
            ActiveView = view;
            EventsHelper.Raise(ActiveViewChanged, this, EventArgs.Empty);
        }

        internal void Remove(CafeContentView view)
        {
            Items.Remove(view);
            if (ActiveView == view)
                Activate(Items.LastOrDefault());
            EventsHelper.Raise(ViewRemoved, this, new CafeEventArgs<CafeContentView>(view));
        }
    }//end of class CafeContentGroup

    public class CafeContentView : IContentView, IContentViewStatus, IContentViewSupportedOperations, IPersistableViewState
    {
        readonly CafeContentGroup _group;
        readonly List<IContentViewBehavior> _behaviors = new List<IContentViewBehavior>();
        readonly Dictionary<string, object> _persistedValues = new Dictionary<string, object>();
        ContentAvailability _availability = ContentAvailability.Available;
        string _userTitle;

        internal CafeContentView(CafeContentGroup group, string id, IRegisteredView registeredView, string title, string description, Icon icon, Control view)
        {
            _group = group;
            Id = id;
            RegisteredView = registeredView;
            Title = title;
            Description = description;
            Icon = icon;
            View = view;
        }

        public string Id { get; private set; }
        public IRegisteredView RegisteredView { get; private set; }
        public string Title { get; set; }
        public string Description { get; private set; }
        public Icon Icon { get; private set; }
        public Control View { get; private set; }
        public IHelpTopicReference HelpTopic { get; set; }
        public IContextSensitiveCommandsProvider ContextSensitiveCommands { get; set; }

        public event EventHandler Closed;
        public event EventHandler Changed;
        public event EventHandler<CancelEventArgs> Persisting;
        public event EventHandler AvailabilityChanged;

        public IPersistableViewState PersistableViewState { get { return this; } }
        public IContentViewStatus Status { get { return this; } }
        public IContentViewSupportedOperations SupportedOperations { get { return this; } }

        /// <summary>The title the user gave the view; setting it tells the view it changed.</summary>
        public string UserTitle
        {
            get { return _userTitle; }
            set
            {
                _userTitle = value;
                EventsHelper.Raise(Changed, this, EventArgs.Empty);
            }
        }

        public ContentAvailability ContentAvailability
        {
            get { return _availability; }
            set
            {
                _availability = value ?? ContentAvailability.Available;
                EventsHelper.Raise(AvailabilityChanged, this, EventArgs.Empty);
            }
        }

        /// <summary>Why the content can't be shown: the view's own status first, then each behaviour; null when it can.</summary>
        public string UnavailableReason
        {
            get
            {
                if (_availability.State == ContentAvailabilityState.Unavailable)
                    return _availability.UnavailableDescription ?? "Unavailable.";
                return _behaviors.Select(behavior => behavior.UnavailableReason()).FirstOrDefault(reason => reason != null);
            }
        }

        object IPersistableViewState.this[string key]
        {
            set { _persistedValues[key] = value; }
        }

        public T GetView<T>()
        {
            return View is T ? (T)(object)View : default(T);
        }

        public void ApplyBehavior(IContentViewBehavior behavior)
        {
            _behaviors.Add(behavior);
        }

        public void Show()
        {
            _group.Activate(this);
        }

        /// <summary>Asks the view to persist, then returns what it stored.</summary>
        public ContentViewState Persist()
        {
            EventsHelper.Raise(Persisting, this, new CancelEventArgs());
            return new ContentViewState(Id, new Dictionary<string, object>(_persistedValues));
        }

        public void Close()
        {
            _group.Remove(this);
            EventsHelper.Raise(Closed, this, EventArgs.Empty);
            View.Dispose();
        }
    }//end of class CafeContentView
}

namespace PELMEDEX.Cafe.Library.Commands
{
    public class CafeCommandItem : ICommandItem
    {
        public CafeCommandItem()
        {
            Behaviors = new List<ICommandItemBehavior>();
        }

        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public CommandState State { get; set; }
        public List<ICommandItemBehavior> Behaviors { get; private set; }

        public void ApplyBehavior(ICommandItemBehavior behavior)
        {
            Behaviors.Add(behavior);
        }
    }

    public class CafeToolBar : IToolBar, IToolBarItems
    {
        public CafeToolBar()
        {
            Buttons = new List<ICommandItem>();
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public List<ICommandItem> Buttons { get; private set; }
        public IToolBarItems Items { get { return this; } }

        public void CreateButton(ICommandItem commandItem)
        {
            Buttons.Add(commandItem);
        }
    }

    public class CafeMenu : ICafeMenu, IMenuSiteItem, IMenuItems
    {
        public CafeMenu(string title)
        {
            Title = title;
            MenuItems = new List<ICommandItem>();
        }

        public string Title { get; private set; }
        public List<ICommandItem> MenuItems { get; private set; }
        public IMenuSiteItem SiteItem { get { return this; } }
        public IMenuItems Items { get { return this; } }

        public void CreateMenuItem(ICommandItem commandItem, SitePosition position)
        {
            MenuItems.Insert(position.AtStart ? 0 : MenuItems.Count, commandItem);
        }
    }

    /// <summary>Commands, the Active View menu and the toolbars, as the module creates them.</summary>
    public class CafeCommandManager : ICommandManagerService, ICommandItems, IToolBarManager, IToolBarSiteItems
    {
        public CafeCommandManager()
        {
            CommandItems = new List<CafeCommandItem>();
            ToolBars = new List<CafeToolBar>();
            ActiveViewMenu = new CafeMenu("Active View");
        }

        public List<CafeCommandItem> CommandItems { get; private set; }
        public List<CafeToolBar> ToolBars { get; private set; }
        public CafeMenu ActiveViewMenu { get; private set; }

        public event EventHandler RegisterSiteItems;

        public ICommandItems Commands { get { return this; } }
        public IToolBarManager ToolBar { get { return this; } }
        public IToolBarSiteItems SiteItems { get { return this; } }

        public ICommandItem Create(string commandId, string title, string description)
        {
            CafeCommandItem item = new CafeCommandItem { Name = commandId, Title = title, Description = description };
            CommandItems.Add(item);
            return item;
        }

        public bool Contains(string id)
        {
            return ToolBars.Any(toolBar => toolBar.Id == id);
        }

        public IToolBar CreateToolBar(string id, string title, SitePosition position)
        {
            CafeToolBar toolBar = new CafeToolBar { Id = id, Title = title };
            ToolBars.Insert(position.AtStart ? 0 : ToolBars.Count, toolBar);
            return toolBar;
        }

        public void RaiseRegisterSiteItems()
        {
            EventsHelper.Raise(RegisterSiteItems, this, EventArgs.Empty);
        }
    }//end of class CafeCommandManager
}

namespace PELMEDEX.Cafe.Library.Services
{
    public class CafeModule : ICafeModule
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class CafeApplicationService : IApplicationService, IRegisteredModules, ICultureService
    {
        public CafeApplicationService()
        {
            Modules = new List<CafeModule>();
        }

        public List<CafeModule> Modules { get; private set; }
        public event EventHandler<CancelEventArgs> Closing;

        public IRegisteredModules RegisteredModules { get { return this; } }
        public CultureInfo ApplicationUICulture { get { return CultureInfo.CurrentUICulture; } }

        public ICafeModule Register(string moduleId, string title, string description, Icon icon)
        {
            CafeModule module = new CafeModule { Id = moduleId, Title = title, Description = description };
            Modules.Add(module);
            return module;
        }

        /// <summary>True when no listener cancelled the close.</summary>
        public bool RaiseClosing()
        {
            CancelEventArgs args = new CancelEventArgs();
            EventsHelper.Raise(Closing, this, args);
            return !args.Cancel;
        }
    }//end of class CafeApplicationService

    /// <summary>The help viewer: a small window naming the help file and the topic.</summary>
    public class CafeHelpService : IHelpService
    {
        public bool ShowTopic(IHelpTopicReference topic)
        {
            Form window = new Form { Text = "Help", Size = new Size(460, 120), StartPosition = FormStartPosition.CenterScreen };
            window.Controls.Add(new Label { Dock = DockStyle.Fill, Text = string.Format("{0}\n{1} ({2})", topic.HelpFile, topic.TopicName, topic.TopicId) });
            window.Show();
            return true;
        }
    }

    /// <summary>
    /// What F1 does on Windows, where the focused control hears HelpRequested and, unhandled, it
    /// passes to each parent in turn; Mono raises no help on F1.
    /// </summary>
    public static class HelpKey
    {
        public static bool Press(ContainerControl window)
        {
            Control target = window;
            while (target is ContainerControl && ((ContainerControl)target).ActiveControl != null)
                target = ((ContainerControl)target).ActiveControl;
            HelpEventArgs args = new HelpEventArgs(Control.MousePosition);
            System.Reflection.MethodInfo raise = typeof(Control).GetMethod("OnHelpRequested", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            for (Control control = target; control != null && !args.Handled; control = control == window ? null : control.Parent)
                raise.Invoke(control, new object[] { args });
            return args.Handled;
        }
    }//end of class HelpKey

    /// <summary>
    /// The host: creates and registers every service, loads modules, connects the session, routes
    /// commands to the active view, and writes and reads the open views' saved states.
    /// </summary>
    public class CafeHost
    {
        public CafeHost(RecorderServer server, string userId)
        {
            Session = new Session(server, userId);
            Application = new CafeApplicationService();
            SessionService = new CafeSessionService(Session);
            Access = new CafeAccessService();
            ContentSpace = new CafeContentSpace();
            Commands = new CafeCommandManager();

            ServicesManager.Clear();
            ServicesManager.Register<IApplicationService>(Application);
            ServicesManager.Register<ICultureService>(Application);
            ServicesManager.Register<IICSessionService>(SessionService);
            ServicesManager.Register<IAccessService>(Access);
            ServicesManager.Register<IContentSpaceService>(ContentSpace);
            ServicesManager.Register<ICommandManagerService>(Commands);
            ServicesManager.Register<IHelpService>(new CafeHelpService());
            CafeMenus.ActiveView = Commands.ActiveViewMenu;

            // Licenses are asked again on every connection change.
            Session.ConnectionStateChanged += (sender, e) => Access.Recheck();
        }

        public Session Session { get; private set; }
        public CafeApplicationService Application { get; private set; }
        public CafeSessionService SessionService { get; private set; }
        public CafeAccessService Access { get; private set; }
        public CafeContentSpace ContentSpace { get; private set; }
        public CafeCommandManager Commands { get; private set; }

        /// <summary>Loads every module the assembly describes with a CafeModuleInfo.</summary>
        public void LoadModules(System.Reflection.Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(type => typeof(CafeModuleInfo).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters))
                ((CafeModuleInfo)Activator.CreateInstance(type)).Load();
        }

        /// <summary>Connects the session, then asks the modules for their site items.</summary>
        public void Start()
        {
            Session.Connect();
            Commands.RaiseRegisterSiteItems();
        }

        IContextSensitiveCommandsProvider ProviderFor(ICommandItem command)
        {
            CafeCommandItem item = command as CafeCommandItem;
            CafeContentView view = ContentSpace.ContentGroup.ActiveView;
            if (item == null || view == null || view.ContextSensitiveCommands == null || !item.Behaviors.OfType<AssociatedWithActiveContentViewBehavior>().Any())
                return null;
            return view.ContextSensitiveCommands.SupportedCommandNames.Contains(item.Name) ? view.ContextSensitiveCommands : null;
        }

        public bool CanExecute(ICommandItem command)
        {
            IContextSensitiveCommandsProvider provider = ProviderFor(command);
            return provider != null && provider.CanExecute(command.Name);
        }

        /// <summary>Runs the command on the active view; false when no view takes it.</summary>
        public bool Execute(ICommandItem command)
        {
            if (!CanExecute(command))
                return false;
            ProviderFor(command).Execute(command.Name, null);
            return true;
        }

        /// <summary>Raises Closing; unless cancelled, writes the open views' states to the file.</summary>
        public bool Close(string stateFile)
        {
            if (!Application.RaiseClosing())
                return false;
            List<ContentViewState> states = ContentSpace.ContentGroup.Items.Select(view => view.Persist()).ToList();
            using (FileStream file = File.Create(stateFile))
                new BinaryFormatter().Serialize(file, states);
            return true;
        }

        /// <summary>Offers each saved view in the file to the registered factories; returns how many came back.</summary>
        public int RestoreViews(string stateFile)
        {
            if (!File.Exists(stateFile))
                return 0;
            List<ContentViewState> states;
            using (FileStream file = File.OpenRead(stateFile))
                states = (List<ContentViewState>)new BinaryFormatter().Deserialize(file);
            return states.Count(state => ContentSpace.Restore(state) != null);
        }
    }//end of class CafeHost
}
