/*
 * Registers the recordings-to-score view with the content space and creates its instances, either
 * on request or from saved view state. It keeps weak references to every instance it creates, so
 * connection changes and recorder database notifications can be fanned out to the live ones. The
 * owning manager creates one factory and calls RegisterViews on each initialization. The first
 * call registers the view and hooks its CreateView event, and later calls only refresh whether
 * creation is allowed. A license access monitor started in the constructor refreshes the same flag
 * when license availability changes, and instances leave the list when their content view closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using PELMEDEX.Cafe.Categories.Interface;
using PELMEDEX.Cafe.Interface;
using PELMEDEX.Cafe.Interface.Access;
using PELMEDEX.Cafe.Interface.Application;
using PELMEDEX.Cafe.Interface.Connection;
using PELMEDEX.Cafe.Interface.Settings;
using PELMEDEX.Cafe.Interface.Content;
using PELMEDEX.Cafe.Interface.Commands;
using PELMEDEX.Cafe.Interface.Services;
using PELMEDEX.Cafe.Interface.Navigation;
using PELMEDEX.Cafe.Library.Commands;
using PELMEDEX.Cafe.Library.Content;
using PELMEDEX.Cafe.Library.Services;
using PELMEDEX.Cafe.Library.Connection;
using PELMEDEX.Cafe.Library.Grids;
using PELMEDEX.Cafe.Library.Navigation;
using PELMEDEX.Cafe.Library.Events;
using PELMEDEX.IceLib;
using PELMEDEX.IceLib.Connection;
using PELMEDEX.IceLib.QualityManagement;
using PELMEDEX.Interaction.Quality.IQRegisteredViews;
using PELMEDEX.Recorder.Cafe.Searches;
using PELMEDEX.Recorder.Cafe.Recordings;
using PELMEDEX.Recorder.Shared;
using PELMEDEX.Recorder.Cafe.Resources;
using PELMEDEX.Windows.Forms.Grids;

namespace PELMEDEX.Interaction.Quality
{
    public class IQRegisteredViewsFactory : IContentViewFactory
    {

        #region private members
        /// <summary>
        /// Passed to the command items as the base id for the navigation commands they build.
        /// </summary>
        private static readonly string _registeredViewBaseId = "IQRegisteredViewsFactory";

        private IQRegisteredViewCommandItems _commandItems = new IQRegisteredViewCommandItems();
        /// <summary>
        /// Weak references let a view that is no longer referenced elsewhere be collected even
        /// though it is listed here. Every read and write of the list locks on the list itself, so
        /// enumeration and add or remove never overlap.
        /// </summary>
        private List<PELMEDEX.Recorder.Shared.WeakReference<IIQRegisteredView>> _registeredViewInstances = new List<PELMEDEX.Recorder.Shared.WeakReference<IIQRegisteredView>>();

        //access monitors
        private IAccessService _accessService;
        /// <summary>
        /// Monitors the QM license access descriptor; its AccessAvailabilityChanged event drives
        /// _accessMonitorQMLicense_AccessAvailabilityChanged.
        /// </summary>
        private IAccessMonitor _accessMonitorQMLicense;

        //registeredViews
        private IRegisteredView _recordingsToScoreView;

        #endregion


        #region public properties
        public IQRegisteredViews.IQRegisteredViewCommandItems CommandItems
        {
            get
            {
                return _commandItems;
            }
        }

        public IRegisteredView RecordingsToScoreView
        {
            get
            {
                return _recordingsToScoreView;
            }
            set
            {
                _recordingsToScoreView = value;
            }
        }

        public IQManager Manager
        {
            get;
            set;
        }


        #endregion

        #region construction...initialize...etc..
        /// <summary>
        /// The manager stored here is handed to every view created or loaded by this factory.
        /// Access monitoring starts before any view is registered, and its handler does nothing
        /// while no view exists.
        /// </summary>
        public IQRegisteredViewsFactory(IQManager manager)
        {
            this.Manager = manager;
            this.InitializeAccessMonitors();
        }//end of IQRegisteredViewsFactory

        private void InitializeAccessMonitors()
        {
            // A failure here only loses live license tracking. The factory still works, and
            // CreateViewEnabled is then set only when RegisterViews or CreateRegisteredView run.
            try
            {
                _accessService = ServicesManager.Get<IAccessService>();

                _accessMonitorQMLicense = _accessService.StartMonitoringAccess(new LicenseAccessDescriptor(RecorderLicenseManagement.RecorderQMAccess));
                _accessMonitorQMLicense.AccessAvailabilityChanged += new EventHandler(_accessMonitorQMLicense_AccessAvailabilityChanged);
            }
            catch( Exception err )
            {
                TraceTopics.InteractionQuality.exception(err, "IQRegisteredViews will not be monitored for license access changes");
            }
        }//end of InitializeAccessMonitors

        public void RegisterViews(ICafeModule module, IRegisteredCategory category)
        {
            using (TraceTopics.InteractionQuality.scope())
            {
                try
                {
                    // The CreateView handler is attached only when the view is first obtained, so
                    // later calls never add a second handler.
                    if (_recordingsToScoreView == null)
                    {
                        // If registration fails the result is null and the field stays null, so
                        // the next RegisterViews call tries again.
                        _recordingsToScoreView = this.CreateRegisteredView(module, category, ViewIDs.RecordingsToScore, IQResources.IQRecordingsToScoreViewTitle, IQResources.IQRecordingsToScoreViewDesc, IQResources.Icon_IQ, ContentAssociation.All(), null);
                        if (_recordingsToScoreView != null)
                        {
                            _recordingsToScoreView.CreateView += new EventHandler<CafeEventArgs<IContentGroup>>(_RegisteredSearchView_CreateIQScoringUserView);
                        }
                    }
                    else
                    {
                        // Re-reads the license on each later initialization, e.g. after a
                        // reconnect, so the view can be switched on or off without registering it
                        // again.
                        _recordingsToScoreView.CreateViewEnabled = RecorderLicenses.IsIRQualityManagementLicensed();
                    }
                }//end of try
                catch (Exception err)
                {
                    TraceTopics.InteractionQuality.exception(err);
                }
            }
        }//end of RegisterViews

        public void ManageProcessStateChanged(ConnectionStateChangedEventArgs e)
        {
            using (TraceTopics.InteractionQuality.scope())
            {

                try
                {
                    if (e != null)
                    {
                        // Held for the whole loop so ManageRegisteredView and RemoveRegisteredView
                        // cannot change the list while it is being enumerated.
                        lock (_registeredViewInstances)
                        {
                            foreach (PELMEDEX.Recorder.Shared.WeakReference<IIQRegisteredView> view in _registeredViewInstances)
                            {
                                // Entries whose view has been collected are skipped but stay in
                                // the list. The target is read once, so a collection between
                                // the test and the call cannot end the loop.
                                IIQRegisteredView target = view.Target;
                                if (target != null)
                                {
                                    target.ProcessConnectionStateChanged(e);
                                }
                            }
                        }
                    }
                }//end of try
                catch (Exception err)
                {
                    TraceTopics.InteractionQuality.exception(err);
                }
            }
        }//end of ManageProcessStateChanged

        public void ManageRecorderDatabaseUpdates(RecorderDBNotification notification)
        {
            using (TraceTopics.InteractionQuality.scope())
            {

                try
                {
                    if (notification != null)
                    {
                        // Same pattern as ManageProcessStateChanged: each live view gets the
                        // notification, and a null notification is not forwarded.
                        lock (_registeredViewInstances)
                        {
                            foreach (PELMEDEX.Recorder.Shared.WeakReference<IIQRegisteredView> view in _registeredViewInstances)
                            {
                                IIQRegisteredView target = view.Target;
                                if (target != null)
                                {
                                    target.ProcessRecorderDatabaseUpdate(notification);
                                }
                            }
                        }
                    }
                }//end of try
                catch (Exception err)
                {
                    TraceTopics.InteractionQuality.exception(err);
                }
            }
        }//end of ManageRecorderDatabaseUpdates


        public void AddNavigationCommandItems()
        {
            try
            {
                // The command items are built from the base id, not from any view instance, so
                // this does not depend on a view having been opened.
                _commandItems.CreateCommandItems(IQRegisteredViewsFactory._registeredViewBaseId);
            }//end of try
            catch (Exception err)
            {
                TraceTopics.InteractionQuality.exception(err);
            }
        }//end of AddNavigationCommandItems

        #endregion


        #region internal and private methods


        internal class ViewIDs
        {
            public static readonly string RecordingsToScore = "InteractionQuality.RegisteredViews.RecordingsToScore";
        }

        internal class ViewTitles
        {
            public static readonly string RecordingsToScore = IQResources.IQRecordingsToScoreViewTitle;
        }


        /// <summary>
        /// Reuses a view already registered under viewId; only when none exists does it register
        /// one under the module, the category and the quality manager branded product. Either way
        /// CreateViewEnabled is set from the current license. Any exception is traced and gives
        /// null.
        /// </summary>
        private IRegisteredView CreateRegisteredView(ICafeModule module, IRegisteredCategory category, string viewId, 
            string viewTitle, string viewDesc, Icon viewIcon, ContentAssociation contentAssociation, object tag)
        {
            IRegisteredView registeredView = null;
            try
            {
                TraceTopics.InteractionQuality.note("Registering the Public SearchView with Id={}", viewId);
                if (!ServicesManager.Get<IContentSpaceService>().RegisteredViews.TryGetValue(viewId, out registeredView))
                {
                    registeredView = ServicesManager.Get<IContentSpaceService>().RegisteredViews.Register(module, 
                        category, 
                        PELMEDEX.Cafe.Categories.Interface.BrandedProducts.InteractionQualityManager, 
                        viewId, viewTitle, viewDesc, viewIcon, tag, contentAssociation);
                }

                if (registeredView != null)
                {
                    registeredView.CreateViewEnabled = RecorderLicenses.IsIRQualityManagementLicensed();
                }
            }
            catch (Exception err)
            {
                TraceTopics.InteractionQuality.exception(err);
                return null;
            }

            return registeredView;
        }//end of CreateRegisteredView

        /// <summary>
        /// Null views are ignored; each call adds one new weak entry under the list lock.
        /// </summary>
        private void ManageRegisteredView(IIQRegisteredView registeredView)
        {
            if (registeredView == null)
                return;

            lock (_registeredViewInstances)
            {
                _registeredViewInstances.Add(new PELMEDEX.Recorder.Shared.WeakReference<IIQRegisteredView>(registeredView));
            }
        }//end of ManageRegisteredView

        private void RemoveRegisteredView(IIQRegisteredView registeredView)
        {
            if (registeredView == null)
                return;

            lock (_registeredViewInstances)
            {
                if (_registeredViewInstances.Count > 0)
                {
                    // Takes the first live entry whose ViewId equals the closed view's ViewId,
                    // ignoring case, rather than comparing instances. Entries already collected
                    // are passed over by the Target null test.
                    PELMEDEX.Recorder.Shared.WeakReference<IIQRegisteredView> weakReference = _registeredViewInstances.Find((obj) => { return obj.Target != null && String.Equals(registeredView.ViewId, obj.Target.ViewId, StringComparison.OrdinalIgnoreCase); });
                    if (weakReference != null)
                    {
                        _registeredViewInstances.Remove(weakReference);
                    }
                }
            }
        }//end of RemoveRegisteredView

        private void _RegisteredSearchView_CreateIQScoringUserView(object sender, CafeEventArgs<IContentGroup> e)
        {
            try
            {
                // Only a sender that is an IRegisteredView carrying the recordings-to-score id
                // (compared ignoring case) produces a view; any other sender is ignored.
                IRegisteredView registeredView = sender as IRegisteredView;
                if (registeredView == null)
                    return;

                if (String.Equals(registeredView.Id, ViewIDs.RecordingsToScore, StringComparison.OrdinalIgnoreCase))
                {
                    // e.Data is the content group the new view opens in; the registered view is
                    // passed so the instance is tied to it.
                    IQRecordingsToScoreRegisteredView recordingsToScoreView = IQRecordingsToScoreRegisteredView.NewView(null, this.Manager, e.Data, _recordingsToScoreView);
                    if (recordingsToScoreView != null)
                    {
                        this.ManageRegisteredView(recordingsToScoreView);
                        // This subscription is what later removes the instance from the tracked
                        // list when it closes.
                        recordingsToScoreView.IContentView.Closed += new EventHandler(IContentView_Closed);
                    }
                }
            }
            catch (Exception err)
            {
                TraceTopics.InteractionQuality.exception(err);
            }

        }//end of _RegisteredSearchView_CreateIQScoringUserView

        private void IContentView_Closed(object sender, EventArgs e)
        {
            try
            {
                IContentView ic = sender as IContentView;
                if (ic != null)
                {
                    // A new delegate for the same method and target compares equal to the one
                    // added at creation or load, so this removes that handler.
                    ic.Closed -= new EventHandler(IContentView_Closed);
                    // If GetView gives null, RemoveRegisteredView returns without changing the
                    // list.
                    IIQRegisteredView iCafeRegisteredView = ic.GetView<IIQRegisteredView>();
                    this.RemoveRegisteredView(iCafeRegisteredView);
                }
            }
            catch (Exception err)
            {
                TraceTopics.InteractionQuality.exception(err);
            }
        }//end of IContentView_Closed

        private void _accessMonitorQMLicense_AccessAvailabilityChanged(object sender, EventArgs e)
        {
            if (_recordingsToScoreView != null)
            {
                // Reads the license through the session service's session rather than through
                // RecorderLicenses. Before RegisterViews has created the view nothing is stored;
                // the flag is set at registration instead.
                _recordingsToScoreView.CreateViewEnabled = RecorderLicenseManagement.IsIRQualityManagementLicensed(ServicesManager.Get<IICSessionService>().Session);
            }
        }

        #region IContentViewFactory members
        public bool TryCreate(PELMEDEX.Cafe.Interface.Content.IContentGroup contentGroup, PELMEDEX.Cafe.Interface.Content.ContentViewState viewState, out PELMEDEX.Cafe.Interface.Content.IContentView createdView)
        {
            createdView = null;

            // Saved ids are matched by prefix, so any id that begins with the recordings-to-score
            // id is handled here, but only once the view is registered. StartsWith with a single
            // string argument compares using the current culture.
            if (viewState.Id.StartsWith(ViewIDs.RecordingsToScore) && _recordingsToScoreView != null)
            {
                IQRecordingsToScoreRegisteredView view = IQRecordingsToScoreRegisteredView.LoadView(viewState, this.Manager, contentGroup, _recordingsToScoreView);
                if (view != null) 
                {
                    createdView = view.IContentView;

                    // Loaded views are tracked, and removed on close, the same way as views
                    // created through CreateView.
                    this.ManageRegisteredView(view);
                    view.IContentView.Closed += new EventHandler(IContentView_Closed);
                }

                // Once the id matches, true is returned even when LoadView gives null; createdView
                // then stays null.
                return true;
            }

            return false;
        }
        #endregion


        #endregion

    }//end of class IQRegisteredViewsFactory
}
