/*
 * Connects the module controller to one views factory for the quality views. The first Initialize
 * call creates the factory and registers it once with the content space service for the module.
 * Each later call only rebinds user rights to the current session and asks the factory to register
 * or refresh its views. Connection changes, recorder database notifications and navigation
 * requests are passed on to that factory.
 */
using System;
using System.Windows.Forms;
using PELMEDEX.Cafe.Interface;
using PELMEDEX.Cafe.Interface.Application;
using PELMEDEX.Cafe.Interface.Connection;
using PELMEDEX.Cafe.Interface.Modules;
using PELMEDEX.Cafe.Interface.Services;
using PELMEDEX.Cafe.Interface.Navigation;
using PELMEDEX.Cafe.Interface.Commands;
using PELMEDEX.Cafe.Interface.Tasks;
using PELMEDEX.Interaction.Quality.IQRegisteredViews;
using PELMEDEX.Cafe.Interface.Content;
using PELMEDEX.Cafe.Library.Content;
using PELMEDEX.IceLib;
using PELMEDEX.IceLib.Connection;
using PELMEDEX.IceLib.QualityManagement;
using System.Reflection;
using PELMEDEX.Recorder.Shared;
using PELMEDEX.Recorder.Cafe.Resources;


namespace PELMEDEX.Interaction.Quality
{
    public class IQManager : IRecorderManager
    {

        #region private properties

        /// <summary>
        /// Null until the first Initialize; after that it is never replaced, which keeps the
        /// factory registered with the content space service only once.
        /// </summary>
        private IQRegisteredViewsFactory _IQRegisteredViewsFactory;


        #endregion


        #region public properties
        public ICafeModule Module
        {
            get;
            set;
        }

        public IRegisteredCategory RegisteredCategory
        {
            get;
            set;
        }

        public IQRegisteredViewsFactory RegisteredViewsFactory
        {
            get
            {
                return _IQRegisteredViewsFactory;
            }
        }


        #endregion


        #region public methods...functions

        /// <summary>
        /// Only stores the module and category; no factory or view exists until Initialize runs.
        /// </summary>
        public IQManager(ICafeModule module, IRegisteredCategory category)
        {

            this.Module = module;
            this.RegisteredCategory = category;

        }//end of IQManager

        public void Initialize()
        {
            // Runs on every call, so after a reconnect user rights are bound to the session
            // current at that time.
            RecorderUserRights.InitializeSession(ServicesManager.Get<IICSessionService>().Session);

            // Both RegisterIQViews and the Up handler reach this method for one connection, and
            // the null test keeps those repeated calls from registering a second factory.
            if (_IQRegisteredViewsFactory == null)
            {
                _IQRegisteredViewsFactory = new IQRegisteredViewsFactory(this);
                ServicesManager.Get<IContentSpaceService>().RegisteredContentViewFactories.Register(this.Module, _IQRegisteredViewsFactory);
            }
            // Runs on every call: the first run creates the recordings-to-score view, and later
            // runs only re-evaluate whether that view may be created.
            _IQRegisteredViewsFactory.RegisterViews(this.Module, this.RegisteredCategory);

        }//end of Initialize


        public void ProcessConnectionStateChanged(ConnectionStateChangedEventArgs e)
        {
            try
            {
                if (e != null)
                {
                    // Only the Up state does anything here; Down and every other state are ignored
                    // by this class.
                    if (e.State == ConnectionState.Up)
                    {
                        // Without the license Initialize is skipped, so this path neither creates
                        // nor refreshes the factory.
                        if (!RecorderLicenses.IsIRQualityManagementLicensed())
                        {
                            TraceTopics.InteractionQuality.warning("user is not licensed for quality management; IQ views will not be initalized");
                            return;
                        }
                        Initialize();
                    }
                }
            }//end of try
            catch (Exception err)
            {
                TraceTopics.InteractionQuality.exception(err);
            }

        }//end of ProcessConnectionStateChanged

        /// <summary>
        /// A notification that arrives before Initialize has created the factory is ignored, as no
        /// view exists yet.
        /// </summary>
        public void ProcessRecorderDatabaseUpdate(RecorderDBNotification e)
        {
            if (_IQRegisteredViewsFactory != null)
                _IQRegisteredViewsFactory.ManageRecorderDatabaseUpdates(e);
        }//end of ProcessRecorderDatabaseUpdate

        public void SetResourcesCulture(System.Globalization.CultureInfo applicationUICulture)
        {
        }//end of SetResourcesCulture

        public void AddNavigationCommandItems()
        {
            using (TraceTopics.InteractionQuality.scope())
            {
                try
                {
                    // Requires Initialize to have created the factory; before that this call
                    // throws and the catch below only traces it.
                    _IQRegisteredViewsFactory.AddNavigationCommandItems();
                }
                catch (Exception err)
                {
                    TraceTopics.InteractionQuality.exception(err);
                }
            }
        }//end of AddNavigationCommandItems

        #endregion
    }//end of class IQManager
}
