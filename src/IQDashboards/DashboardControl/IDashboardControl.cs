/*
 * Declares a dashboard control that has an id, reacts to connection and recorder database events,
 * and hands out or restores its view state as an untyped object.
 */
using System;
using PELMEDEX.Recorder.Shared;
using PELMEDEX.IceLib.Connection;

namespace PELMEDEX.Interaction.Quality.IQDashboards.DashboardControl
{
    public interface IDashboardControl
    {
        String Id { get; }
        void ProcessConnectionStateChanged(ConnectionStateChangedEventArgs e);
        void ProcessRecorderDatabaseUpdate(RecorderDBNotification e);
        void SetPersistedViewState(Object viewState);
        Object GetPersistedViewState();
    }
}
