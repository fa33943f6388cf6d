/*
 * Creates, once per instance, the run-search command, puts it at the start of the active-view menu
 * and adds a button for it on a module toolbar. Command and toolbar ids are the caller's base
 * navigation id followed by the constant strings in IDs. CreateCommandItems must run before
 * CommandItemRunSearchView is used, since the property returns null until then.
 */
using System;
using PELMEDEX.Cafe.Interface.Commands;
using PELMEDEX.Cafe.Interface.Commands.Standard;
using PELMEDEX.Cafe.Interface.Content;
using PELMEDEX.Cafe.Interface.Services;

namespace PELMEDEX.Interaction.Quality.IQRegisteredViews
{
    public class IQRegisteredViewCommandItems
    {
        #region IDs

        /// <summary>
        /// Id suffixes; the full id is baseNavId plus the suffix, so a base of Nav. gives
        /// Nav.InteractionQuality.Toolbar.
        /// </summary>
        public class IDs
        {
            public class ActiveViewIDs
            {
                public static readonly string RunSearch = "InteractionQuality.CommandItems.ActiveView.RunSearch";
            }

            public class ToolbarIDs
            {
                public static readonly string IQToolbar = "InteractionQuality.Toolbar";
            }
        }
        #endregion

        public ICommandItem CommandItemRunSearchView
        {
            get
            {
                return _commandItemRunSearchView;
            }
        }

        public IQRegisteredViewCommandItems()
        {
        }

        /// <summary>
        /// Returns early once creation has succeeded. If any step throws, the exception is traced
        /// and the flag stays false, so a later call starts over from creating the command.
        /// </summary>
        public void CreateCommandItems(string baseNavId)
        {
            try
            {
                if (_commandsCreated)
                {
                    return;
                }

                ICommandManagerService commandManagerService = ServicesManager.Get<ICommandManagerService>();

                _commandItemRunSearchView = commandManagerService.Commands.Create(
                 baseNavId + IDs.ActiveViewIDs.RunSearch,
                 IQResources.CommandItemRunSearch,
                 IQResources.CommandItemRunSearchDesc);
                // Associates the command with the active content view before it is placed in the
                // menu.
                _commandItemRunSearchView.ApplyBehavior(ContentBehaviors.AssociatedWithActiveContentView());
                CafeMenus.ActiveView.SiteItem.Items.CreateMenuItem(_commandItemRunSearchView, SitePosition.Start());
                // The toolbar comes after the command because its button is bound to
                // _commandItemRunSearchView.
                CreateMenuToolbarItems(baseNavId);
                // Set last, so it marks only a run in which every step completed.
                _commandsCreated = true;
            }
            catch (Exception exc)
            {
                TraceTopics.InteractionQuality.exception(exc);
            }
        }

        void CreateMenuToolbarItems(string baseNavId)
        {
            try
            {
                var commandManagerService = ServicesManager.Get<ICommandManagerService>();

                // When a toolbar with this id already exists, no toolbar or button is created
                // here.
                if (!commandManagerService.ToolBar.SiteItems.Contains(baseNavId + IDs.ToolbarIDs.IQToolbar))
                {
                    _toolbarIQRegisteredViews = commandManagerService.ToolBar.SiteItems.CreateToolBar(baseNavId + IDs.ToolbarIDs.IQToolbar,
                                                                                                IQResources.IQModuleTitle,
                                                                                                SitePosition.After()
                                                                                              );
                    // The button is added only if creation returned a toolbar.
                    if (_toolbarIQRegisteredViews != null)
                    {
                        _toolbarIQRegisteredViews.Items.CreateButton(_commandItemRunSearchView);
                    }
                }
            }
            catch (Exception exc)
            {
                TraceTopics.InteractionQuality.exception(exc);
            }
        }

        bool _commandsCreated = false;
        ICommandItem _commandItemRunSearchView = null;

        IToolBar _toolbarIQRegisteredViews = null;
    }
}
