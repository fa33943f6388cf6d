/*
 * Drives the quality module for its lifetime. Run registers the module and its content category,
 * then hooks session connection changes, site item registration and application closing. The
 * controller owns one IQManager, built lazily from that module and category and re-initialized
 * whenever site items are registered or the connection comes up. It also owns a
 * QualityManagementManager watch that delivers recorder database updates while connected.
 * Connection Up sets the resource culture, refreshes views and navigation and starts the watch;
 * Down stops the watch. Each database update is turned into a RecorderDBNotification and passed to
 * the IQManager.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PELMEDEX.Cafe.Interface;
using PELMEDEX.Cafe.Interface.Application;
using PELMEDEX.Cafe.Interface.Connection;
using PELMEDEX.Cafe.Interface.Modules;
using PELMEDEX.Cafe.Interface.Content;
using PELMEDEX.Cafe.Interface.Commands;
using PELMEDEX.Cafe.Interface.Services;
using PELMEDEX.Cafe.Interface.Navigation;
using PELMEDEX.Cafe.Interface.Tasks;
using PELMEDEX.Cafe.Library.Connection;
using PELMEDEX.IceLib;
using PELMEDEX.IceLib.Connection;
using PELMEDEX.IceLib.QualityManagement;
using PELMEDEX.Recorder.Shared;



namespace PELMEDEX.Interaction.Quality
{
    public class ModuleController
    {
        private AsyncOperation _AsyncOperation;
        /// <summary>
        /// These field initializers run before the constructor body, so every service is resolved
        /// as soon as the controller is created.
        /// </summary>
        private readonly IApplicationService _ApplicationService = ServicesManager.Get<IApplicationService>();
        private readonly ICommandManagerService _CMS = ServicesManager.Get<ICommandManagerService>();
        private readonly INavigationService _NavigationService = ServicesManager.Get<INavigationService>();
        private readonly IICSessionService _ICSessionService = ServicesManager.Get<IICSessionService>();
        private readonly IContentSpaceService _ContentSpaceService = ServicesManager.Get<IContentSpaceService>();
        private readonly ITaskService _taskService;

        /// <summary>
        /// Set when a watch starts and cleared when it stops; the null tests around it keep
        /// repeated Up events from adding a second subscription.
        /// </summary>
        private QualityManagementManager _qualityManager;

        private ICafeModule _RegisteredModule;
        private IRegisteredCategory _registeredCategory;
        /// <summary>
        /// Created by the first RegisterIQViews call and reset to null if its Initialize throws, so
        /// the next call builds a fresh one.
        /// </summary>
        private IQManager _IQManager;
       

        public ModuleController()
        {
            // AsyncOperationManager.CreateOperation captures the synchronization context of the
            // thread that creates the controller.
            _AsyncOperation = AsyncOperationManager.CreateOperation(null);
            _taskService = ServicesManager.Get<ITaskService>();
        }//end of ModuleController

        /// <summary>
        /// Each call registers the module again and attaches every handler again.
        /// </summary>
        public void Run()
        {
            //we want to register our content views at this point in the cycle
            this.RegisterModuleAndCreateContentGroup();

            //services we need to listen for
            _ICSessionService.Session.ConnectionStateChanged += new EventHandler<ConnectionStateChangedEventArgs>(Session_ConnectionStateChanged);
            //lets make sure we setup our culture info and handle database updates if we are connected
            if (_ICSessionService.IsConnected)
            {
                // Covers a session that is already up when Run is called, since
                // Session_ConnectionStateChanged does this work only on an Up transition.
                this.SetApplicationUICultureIntoResources();
                this.InitializeHandleDatabaseUpdates(_ICSessionService.Session);
            }

            //register site items based on our capabilities
            _CMS.RegisterSiteItems += new EventHandler(CMS_RegisterSiteItems);

            //Application Closing (should flusher)
            _ApplicationService.Closing += new EventHandler<System.ComponentModel.CancelEventArgs>(_ApplicationService_Closing);

        }//end of Run


        // Any time the configuration of the module changes, we need to revaluate our capabilities based on what is configured.
        // At this point, we rebuild our nav/anchor items.
        public void AddAnchorNavigationItems()
        {
            using (TraceTopics.InteractionQuality.scope())
            {
                try
                {
                    // Navigation items are built only while connected; the Up handler calls this
                    // method again once the connection exists.
                    if (!_ICSessionService.IsConnected)
                    {
                        TraceTopics.InteractionQuality.status("IsConnected=false; do not want to add in nav items");
                        return;
                    }
                    if (_IQManager != null)
                    {
                        _IQManager.AddNavigationCommandItems();
                    }

                }//end of try
                catch (Exception err)
                {
                    TraceTopics.InteractionQuality.exception(err);
                }
            }
        }//end of AddAnchorNavigationItems

        private void _ApplicationService_Closing(object sender, CancelEventArgs e)
        {
            
        }//end of _ApplicationService_Closing

        // CMS RegisterSiteItems (the commands you wish to appear in the nav bar will be...)
        private void CMS_RegisterSiteItems(object sender, EventArgs e)
        {
            // Views come first because the navigation call goes through _IQManager, which
            // RegisterIQViews creates.
            this.RegisterIQViews();
            this.AddAnchorNavigationItems();
        }//end of CMS_RegisterSiteItems

        // Is fired when there is a change in connection...
        private void Session_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            // On Up, the culture is set before views are registered and the database watch starts
            // last.
            if (e.State == ConnectionState.Up)
            {
                this.SetApplicationUICultureIntoResources();
                this.RegisterIQViews();
                this.AddAnchorNavigationItems();
                this.InitializeHandleDatabaseUpdates(_ICSessionService.Session);
            }
            else if (e.State == ConnectionState.Down)
            {
                this.UnInitializeHandleDatabaseUpdates();
            }

            // Forwarded for every state. On Up the manager runs Initialize again if licensed, so
            // Initialize runs twice per Up, and the second run only refreshes the view's
            // CreateViewEnabled.
            if (_IQManager != null)
            {
                this._IQManager.ProcessConnectionStateChanged(e);
            }
            
        }//end of Session_ConnectionStateChanged

        // set the resource culture info to the application culture info...
        private void SetApplicationUICultureIntoResources()
        {
            try
            {
                // Sets the static culture on IQResources, which all code in the module that reads
                // those resources shares.
                IQResources.Culture = ServicesManager.Get<ICultureService>().ApplicationUICulture;

            }//end of try
            catch (Exception err)
            {
                TraceTopics.InteractionQuality.exception(err);
            }
        }//end of SetApplicationUICultureIntoResources

        #region FOR IQ... register module, content views, etc...
        //=================================BEGIN CAFE CONTENT==============================================
        private void RegisterModuleAndCreateContentGroup()
        {
            try
            {
                //register our module...
                _RegisteredModule = _ApplicationService.RegisteredModules.Register(ModuleId.InteractionQuality, IQResources.IQModuleTitle, IQResources.IQModuleDescription, IQResources.Icon_IQ);

                // The category is registered under the module just registered. If either call
                // throws, the fields stay null and the IQManager built later receives them as they
                // are.
                _registeredCategory = _ContentSpaceService.RegisteredCategories.Register(_RegisteredModule, ModuleCategories.InteractionQuality, IQResources.IQModuleTitle, IQResources.IQModuleDescription, IQResources.Icon_IQ, null);

            }//end of try
            catch (Exception err)
            {
                TraceTopics.InteractionQuality.exception(err);
            }

        }//end of RegisterModuleAndCreateContentGroup

        private void RegisterIQViews()
        {
            try
            {
                if (_IQManager == null)
                {
                    // Module and category are fixed at construction, so a manager built after a
                    // failed registration keeps null values.
                    _IQManager = new IQManager(_RegisteredModule, _registeredCategory); 
                }

                // Runs on every call, not only after construction; this is how reconnects and site
                // item registration refresh the views.
                _IQManager.Initialize();
            }//end of try
            catch (Exception err)
            {
                TraceTopics.InteractionQuality.exception(err, "resetting _IQManager to null");
                // Dropping the manager also drops its factory, so the next call creates and
                // registers a new one.
                _IQManager = null;
            }

        }//end of RegisterIQViews
        #endregion



        public void InitializeHandleDatabaseUpdates(Session session)
        {
            try
            {
                // Skips setup when Up arrives while a watch already exists, which prevents a
                // second handler and a second StartWatch.
                if (_qualityManager == null)
                {

                    _qualityManager = QualityManagementManager.GetInstance(session);

                    TraceTopics.InteractionQuality.note("Starting recordermanager watch");
                    _qualityManager.RecordingsManager.HandleRecorderDatabaseUpdate += new EventHandler<RecorderDatabaseUpdateEventArgs>(RecordingsManager_HandleRecorderDatabaseUpdate);
                    _qualityManager.RecordingsManager.StartWatch();
                }

            }//end of try
            catch (Exception err)
            {
                TraceTopics.InteractionQuality.exception(err);
            }
        }//end of InitializeHandleDatabaseUpdates

        public void UnInitializeHandleDatabaseUpdates()
        {
            try
            {
                if (_qualityManager != null)
                {
                    // The watch is stopped before the handler is detached; clearing the field lets
                    // the next Up start a new watch.
                    _qualityManager.RecordingsManager.StopWatch();
                    _qualityManager.RecordingsManager.HandleRecorderDatabaseUpdate -= new EventHandler<RecorderDatabaseUpdateEventArgs>(RecordingsManager_HandleRecorderDatabaseUpdate);
                    _qualityManager = null;
                }

            }//end of try
            catch (Exception err)
            {
                // Clearing the field even on failure means the next Up calls GetInstance and
                // subscribes again.
                TraceTopics.InteractionQuality.exception(err, "forcing _qualityManager to null");
                _qualityManager = null;
            }
        }//end of UnInitializeHandleDatabaseUpdates

        private void RecordingsManager_HandleRecorderDatabaseUpdate(object sender, RecorderDatabaseUpdateEventArgs e)
        {
            try
            {
                TraceTopics.InteractionQuality.verbose("Received recorder DB notification={}:  RecordingId={} ObjectId={}, QNId={}, TagAttrName={}, AttrValue={}, Version={}, ICUid={}", e.NotificationClass.ToString(), e.RecordingId, e.ObjectId, e.QnId, e.TagAttrName, e.AttrValue, e.Version, e.CallerICUid);
                // The constructor takes ObjectId before RecordingId, the reverse of the trace
                // order above; NotificationClass is passed as its integer value.
                RecorderDBNotification recorderNotification = new RecorderDBNotification((int)e.NotificationClass, e.ObjectId, e.RecordingId, e.QnId, e.TagAttrName, e.AttrValue, e.Version, e.CallerICUid);

                // Updates that arrive before the manager exists, or after RegisterIQViews has
                // reset it, are dropped.
                if (_IQManager != null)
                {
                    _IQManager.ProcessRecorderDatabaseUpdate(recorderNotification);
                }
            }//end of try
            catch (Exception err)
            {
                TraceTopics.InteractionQuality.exception(err);
            }
        }//end of RecordingsManager_HandleRecorderDatabaseUpdate


    }//end of class ModuleController
}
