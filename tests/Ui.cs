using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using PELMEDEX.Cafe.Host;
using PELMEDEX.Cafe.Library.Services;
using PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls;
using PELMEDEX.Interaction.Quality.IQRegisteredViews;
using PELMEDEX.Recorder.Cafe.Searches;
using PELMEDEX.Recorder.Cafe.Searches.ScorecardSearches;
using PELMEDEX.Recorder.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELMEDEX.Interaction.Quality.Tests
{
    /// <summary>Drives the host, the module's dialogs and views as a user would, on a UI thread of the test's own.</summary>
    static class Ui
    {
        /// <summary>A failure inside a dialog's handler, kept until the test's body ends.</summary>
        [ThreadStatic]
        static Exception _failureInDialog;

        public static RecorderServer LoadServer()
        {
            return RecorderServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "recorder-data.txt"));
        }

        /// <summary>One UI thread for every test: Mono's forms keep to the thread that showed the first window.</summary>
        static readonly Lazy<Control> _uiThread = new Lazy<Control>(() =>
        {
            Control marshal = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                marshal = new Control();
                marshal.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return marshal;
        });

        /// <summary>Runs the body on the UI thread; the forms it leaves open are disposed.</summary>
        public static void Run(Action body)
        {
            Exception error = null;
            _uiThread.Value.Invoke((MethodInvoker)(() =>
            {
                try
                {
                    body();
                    if (_failureInDialog != null)
                        throw _failureInDialog;
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    _failureInDialog = null;
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        form.Dispose();
                }
            }));
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Handles messages until the condition holds; false when time runs out first.</summary>
        public static bool Pump(Func<bool> until, int milliseconds = 10000)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!until())
            {
                if (clock.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static void Wait(int milliseconds)
        {
            Pump(() => false, milliseconds);
        }

        /// <summary>Loads the module into a new host and connects, as the host example starts.</summary>
        public static CafeHost StartHost(RecorderServer server = null)
        {
            server = server ?? LoadServer();
            CafeHost host = new CafeHost(server, server.SessionUserId);
            host.LoadModules(typeof(ModuleInfo).Assembly);
            host.Start();
            return host;
        }

        public static MainWindow Show(CafeHost host, string stateFile = null)
        {
            MainWindow window = new MainWindow(host, stateFile ?? Path.GetTempFileName());
            window.Show();
            Pump(() => window.IsHandleCreated);
            return window;
        }

        /// <summary>Once a form of this type is open, acts on it.</summary>
        public static void OnOpen<T>(Action<T> act) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(open => open.Visible);
                if (form == null)
                    return;
                timer.Dispose();
                try
                {
                    act(form);
                }
                catch (Exception failure)
                {
                    _failureInDialog = failure;
                    form.Close();
                }
            };
            timer.Start();
        }

        /// <summary>Once a message box is open, returns its caption and closes it.</summary>
        public static Func<string> OnMessageBox()
        {
            string caption = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open.Visible && open.GetType().Name == "MessageBoxForm");
                if (box == null)
                    return;
                timer.Dispose();
                caption = box.Text;
                box.Close();
            };
            timer.Start();
            return () => caption;
        }

        /// <summary>
        /// Behind the license check: raises the registered view's CreateView, lets the test set the
        /// dialog up, clicks Create View and waits for the view's first search.
        /// </summary>
        public static IQRecordingsToScoreRegisteredView CreateView(CafeHost host, Action<RecordingsToScoreSearchAttributesForm> setUp = null)
        {
            OnOpen<RecordingsToScoreSearchAttributesForm>(form =>
            {
                if (setUp != null)
                    setUp(form);
                form.AttributeControl.RunSearchButton.PerformClick();
            });
            int views = host.ContentSpace.ContentGroup.Items.Count;
            host.ContentSpace.Views[0].RaiseCreateView(host.ContentSpace.ContentGroup);
            Assert.Equal(views + 1, host.ContentSpace.ContentGroup.Items.Count);
            IQRecordingsToScoreRegisteredView view = host.ContentSpace.ContentGroup.Items.Last().GetView<IQRecordingsToScoreRegisteredView>();
            Assert.True(NewResults(view, () => { }), "the view's first search did not finish");
            return view;
        }

        /// <summary>A new host with its window, and a view created with the dialog as set up.</summary>
        public static IQRecordingsToScoreRegisteredView OpenView(RecorderServer server = null, Action<RecordingsToScoreSearchAttributesForm> setUp = null)
        {
            CafeHost host = StartHost(server);
            Show(host);
            return CreateView(host, setUp);
        }

        /// <summary>Checks exactly these statuses, by their boxes.</summary>
        public static void CheckStatuses(Control attributes, params string[] statuses)
        {
            foreach (CheckBox box in Ui.Find<GenericEnumCheckboxAttributeControl>(attributes, "_scoringStatusCheckboxAttributeControl").Controls[0].Controls)
                box.Checked = statuses.Contains(box.Text);
        }

        /// <summary>Chooses the evaluators afresh, each typed and added as a user does.</summary>
        public static void Evaluators(Control attributes, params string[] typedNames)
        {
            DisplayNameAutoCompleteAttributeControl evaluators = Ui.Find<DisplayNameAutoCompleteAttributeControl>(attributes, "_scoringUsersAutoCompleteAttributeControl");
            evaluators.SetIndividuals(new List<DisplayNameIndividual>());
            foreach (string name in typedNames)
            {
                evaluators.AutoCompleteDisplayNameControl.Text = name;
                Ui.Find<Button>(evaluators, "_add").PerformClick();
            }
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        public static string Title(IQRecordingsToScoreRegisteredView view)
        {
            return Find<Control>(view, "_ultraLabelRecordingsToScore").Text;
        }

        public static ScorecardSearchResultsDataGrid Grid(Control view)
        {
            return Find<RecordingsToScoreSearchResultsControl>(view, "_recordingsToScoreSearchResultsControl").ScorecardSearchResultsDataGrid;
        }

        public static RecordingsToScoreSearchAttributesControl Attributes(Control view)
        {
            return Find<RecordingsToScoreSearchAttributesControl>(view, "_recordingsToScoreSearchAttributesControl");
        }

        /// <summary>Runs the trigger and waits until the grid is loaded anew (results, or cleared).</summary>
        public static bool NewResults(Control view, Action trigger, int milliseconds = 10000)
        {
            object before = Grid(view).ResultsGrid.Grid.DataSource;
            trigger();
            return Pump(() => Grid(view).ResultsGrid.Grid.DataSource != before, milliseconds);
        }

        /// <summary>The listed scorecards by number, the last part of their form ids in the data file.</summary>
        public static int[] Rows(Control view)
        {
            return Grid(view).ResultsGrid.Grid.Rows.Cast<DataGridViewRow>()
                .Select(row => Form(row)).OrderBy(number => number).ToArray();
        }

        public static int Form(DataGridViewRow row)
        {
            return int.Parse(row.Cells[ScorecardSearchDataColumnKeys.QuestionnaireId].Value.ToString().Split('-').Last());
        }

        public static Guid FormId(int number)
        {
            return new Guid(string.Format("f0000000-0000-0000-0000-{0:D12}", number));
        }

        public static DataGridViewRow Row(Control view, int form)
        {
            return Grid(view).ResultsGrid.Grid.Rows.Cast<DataGridViewRow>().Single(row => Form(row) == form);
        }

        /// <summary>Clicks a cell of the scorecard's row, as a user picks it, and waits out the selection delay.</summary>
        public static void Select(Control view, int form)
        {
            DataGridView grid = Grid(view).ResultsGrid.Grid;
            grid.ClearSelection();
            grid.CurrentCell = Row(view, form).Cells[ScorecardSearchDataColumnKeys.ScoringStateDisplayName];
            grid.CurrentCell.Selected = true;
            Wait(500);
        }
    }//end of class Ui

    /// <summary>Collects what is traced while it is open.</summary>
    sealed class TraceCapture : IDisposable
    {
        readonly TextWriter _original = Console.Error;
        readonly StringWriter _text = new StringWriter();
        readonly TextWriter _writer;

        public TraceCapture()
        {
            _writer = TextWriter.Synchronized(_text);
            Console.SetError(_writer);
        }

        public bool Contains(string text)
        {
            lock (_writer)
                return _text.ToString().Contains(text);
        }

        public void Dispose()
        {
            Console.SetError(_original);
        }
    }
}
