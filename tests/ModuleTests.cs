/*
 * Loads the module into a host and checks what it registers. It expects one module, one category,
 * the Recordings to Score registered view with Create View disabled, one factory, and a single Run
 * Search command shared by the active-view menu and the toolbar. Database watching is checked
 * through captured trace output: a QNId entry must appear after a scorecard change, and none after
 * the session disconnects. The second test connects the session before loading modules. The third
 * checks that a license recheck resets Create View.
 */
using System.Linq;
using PELMEDEX.Cafe.Library.Commands;
using PELMEDEX.Cafe.Library.Content;
using PELMEDEX.Cafe.Library.Services;
using PELMEDEX.Recorder.Server;
using Xunit;

namespace PELMEDEX.Interaction.Quality.Tests
{
    /// <summary>The host loads the module, which registers itself, its view and its commands and watches the recorder database.</summary>
    public class ModuleTests
    {
        [Fact]
        public void ConnectingRegistersTheModuleViewAndCommandsAndWatchesTheDatabaseUntilDown()
        {
            Ui.Run(() =>
            {
                using (TraceCapture trace = new TraceCapture())
                {
                    RecorderServer server = Ui.LoadServer();
                    CafeHost host = Ui.StartHost(server);
                    // Site items are raised before the command, menu and toolbar checks that
                    // depend on them.
                    host.Commands.RaiseRegisterSiteItems();

                    Assert.Equal("Interaction.Quality.Module", host.Application.Modules.Single().Id);
                    Assert.Equal("Interaction.Quality.Categories", host.ContentSpace.Categories.Single().Id);
                    CafeRegisteredView view = host.ContentSpace.Views.Single();
                    Assert.Equal("InteractionQuality.RegisteredViews.RecordingsToScore", view.Id);
                    Assert.Equal("Recordings to Score", view.Title);
                    Assert.False(view.CreateViewEnabled);
                    Assert.Single(host.ContentSpace.Factories);
                    CafeCommandItem runSearch = host.Commands.CommandItems.Single();
                    Assert.Equal("IQRegisteredViewsFactoryInteractionQuality.CommandItems.ActiveView.RunSearch", runSearch.Name);
                    // Assert.Same shows that the menu and the toolbar hold the very same command
                    // item, not copies.
                    Assert.Same(runSearch, host.Commands.ActiveViewMenu.MenuItems.Single());
                    Assert.Same(runSearch, host.Commands.ToolBars.Single().Buttons.Single());
                    // No view has been created at this point, and the command is expected to be
                    // unavailable.
                    Assert.False(host.CanExecute(runSearch));

                    // The trace must show this form's QNId, which proves the database watch is
                    // live while the session is up.
                    server.ChangeScorecard(Ui.FormId(1), 2, 10);
                    Assert.True(Ui.Pump(() => trace.Contains("QNId=" + Ui.FormId(1))));
                    host.Session.Disconnect();
                    server.ChangeScorecard(Ui.FormId(2), 2, 20);
                    // After the disconnect the check is that nothing arrives, so the test waits a
                    // fixed time instead of waiting for a condition.
                    Ui.Wait(500);
                    Assert.False(trace.Contains("QNId=" + Ui.FormId(2)));
                }
            });
        }

        [Fact]
        public void ASessionAlreadyUpAtLoadIsWatchedAndTheViewRegisteredWithTheSiteItems()
        {
            Ui.Run(() =>
            {
                using (TraceCapture trace = new TraceCapture())
                {
                    RecorderServer server = Ui.LoadServer();
                    CafeHost host = new CafeHost(server, server.SessionUserId);
                    host.Session.Connect();
                    host.LoadModules(typeof(ModuleInfo).Assembly);
                    // Modules are loaded and the session is up, but no view is registered until
                    // the site items are raised.
                    Assert.Empty(host.ContentSpace.Views);

                    host.Commands.RaiseRegisterSiteItems();
                    Assert.False(host.ContentSpace.Views.Single().CreateViewEnabled);
                    Assert.Single(host.Commands.ToolBars.Single().Buttons);
                    server.DeleteScorecard(Ui.FormId(3));
                    // The session was connected before the module loaded, so this trace shows the
                    // module still watches that session.
                    Assert.True(Ui.Pump(() => trace.Contains("QNId=" + Ui.FormId(3))));
                }
            });
        }

        [Fact]
        public void ALicenseChangeSetsCreateViewEnabledFromTheLicenseAgain()
        {
            Ui.Run(() =>
            {
                CafeHost host = Ui.StartHost();
                CafeRegisteredView view = host.ContentSpace.Views.Single();
                // Forced on so that the recheck has something to reset; the license sets it back
                // to false.
                view.CreateViewEnabled = true;
                host.Access.Recheck();
                Assert.False(view.CreateViewEnabled);
            });
        }
    }
}
