/*
 * Links the run-search command to one recordings-to-score view: the content view asks it which
 * command names it handles, whether the command may run, and to execute it. It supports a single
 * command, matched by name ignoring case, and Execute calls the view's RunSearch.
 */
using System;
using PELMEDEX.Cafe.Interface.Commands;


namespace PELMEDEX.Interaction.Quality.IQRegisteredViews
{
    public class IQRecordingsToScoreViewContextSensitiveCommandsProvider : IContextSensitiveCommandsProvider
    {
        public IQManager Manager
        {
            get;
            private set;
        }

        public IQRecordingsToScoreRegisteredView View
        {
            get;
            private set;
        }

        public IQRecordingsToScoreViewContextSensitiveCommandsProvider(IQManager manager, IQRecordingsToScoreRegisteredView view)
        {
            // Both arguments are required; the view is what Execute calls back into.
            Guard.ArgumentNotNull(manager, "IQVManager null");
            Guard.ArgumentNotNull(view, "View null");   

            Manager = manager;
            View = view;
                        
            // Runs before CommandItemRunSearchView.Name is read below; that property returns null
            // until the command items are created.
            manager.RegisteredViewsFactory.AddNavigationCommandItems();

            // Holds one name, built once and returned by every SupportedCommandNames read.
            CommandNameCollection commandNameCollection = new CommandNameCollection();
            commandNameCollection.Add(manager.RegisteredViewsFactory.CommandItems.CommandItemRunSearchView.Name);
            _supportedCommands = commandNameCollection;
        }

        public bool CanExecute(string commandName)
        {
            // True only for the run-search name, compared ignoring case, and only while that
            // command's state is Default.
            return string.Equals(commandName, Manager.RegisteredViewsFactory.CommandItems.CommandItemRunSearchView.Name, StringComparison.OrdinalIgnoreCase) &&
                   Manager.RegisteredViewsFactory.CommandItems.CommandItemRunSearchView.State == CommandState.Default;
        }

        public void Execute(string commandName, object context)
        {
            try
            {
                // Other command names are ignored; a failure in the search is traced, not
                // rethrown.
                if (string.Equals(commandName, Manager.RegisteredViewsFactory.CommandItems.CommandItemRunSearchView.Name, StringComparison.OrdinalIgnoreCase))
                {
                    //rerun the search
                    View.RunSearch();
                }
            }
            catch (Exception exc)
            {
                TraceTopics.InteractionQuality.exception(exc);
            }
        }

        public string MenuTitleOverride
        {
            get
            {
                return null;
            }
        }

        public CommandNameCollection SupportedCommandNames
        {
            get
            {
                return _supportedCommands;
            }
        }

        readonly CommandNameCollection _supportedCommands;
    }
}
