/*
 * Declares what a quality view provides: an id, a default title, a description and an icon, a help
 * topic, a settable registered-view link, and handlers for connection state changes and recorder
 * database notifications.
 */
using System;
using PELMEDEX.Cafe.Interface.Content;
using PELMEDEX.Documentation;

namespace PELMEDEX.Interaction.Quality{
    public interface IIQRegisteredView{
        String ViewId { get; }
        String DefaultTitle { get; }
        String DefaultDescription { get; }
        System.Drawing.Icon ViewIcon { get; }
        IRegisteredView RegisteredView { get; set; }
        IHelpTopicReference HelpTopic { get; }
        void ProcessConnectionStateChanged(PELMEDEX.IceLib.Connection.ConnectionStateChangedEventArgs e);
        void ProcessRecorderDatabaseUpdate(PELMEDEX.Recorder.Shared.RecorderDBNotification e);
    }
}
