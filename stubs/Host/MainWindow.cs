// The host example's window, a stand-in for the CAFE client window: registered modules and views
// with a Create view action (enabled only while the view says so), the Active View menu and the
// toolbars built from the command items and sent to the active view, the content views as tabs
// (their content covered while unavailable), user titles, F1 help, and the saved views on close.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELMEDEX.Cafe.Interface;
using PELMEDEX.Cafe.Interface.Application;
using PELMEDEX.Cafe.Library.Commands;
using PELMEDEX.Cafe.Library.Content;
using PELMEDEX.Cafe.Library.Services;
using PELMEDEX.Documentation;

namespace PELMEDEX.Cafe.Host
{
    public class MainWindow : Form
    {
        readonly CafeHost _host;
        readonly string _stateFile;
        readonly MenuStrip _menu = new MenuStrip();
        readonly ToolStripMenuItem _activeViewMenu = new ToolStripMenuItem("Active View");
        readonly TreeView _views = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        readonly Button _createView = new Button { Text = "Create view", Dock = DockStyle.Bottom, Height = 30 };
        readonly Label _createViewNote = new Label { Dock = DockStyle.Bottom, Height = 34 };
        readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        readonly StatusStrip _status = new StatusStrip();

        public MainWindow(CafeHost host, string stateFile)
        {
            _host = host;
            _stateFile = stateFile;
            Text = "CAFE";
            Size = new Size(1100, 760);
            KeyPreview = true;

            Panel left = new Panel { Dock = DockStyle.Left, Width = 230 };
            left.Controls.AddRange(new Control[] { _views, _createViewNote, _createView });
            Controls.AddRange(new Control[] { _tabs, new Splitter { Dock = DockStyle.Left }, left });
            _menu.Items.Add(_activeViewMenu);
            _status.Items.Add(new ToolStripStatusLabel());
            Controls.Add(_menu);
            Controls.Add(_status);
            foreach (CafeToolBar toolBar in host.Commands.ToolBars)
                Controls.Add(BuildToolBar(toolBar));
            MainMenuStrip = _menu;
            _activeViewMenu.DropDownItems.AddRange(host.Commands.ActiveViewMenu.MenuItems.Cast<CafeCommandItem>().Select(command => CommandButton<ToolStripMenuItem>(command)).ToArray());

            BuildViewTree();
            _views.AfterSelect += (sender, e) => UpdateCreateView();
            _createView.Click += (sender, e) => SelectedView.RaiseCreateView(host.ContentSpace.ContentGroup);
            foreach (CafeRegisteredView view in host.ContentSpace.Views)
                view.CreateViewEnabledChanged += (sender, e) => UpdateCreateView();

            host.ContentSpace.ContentGroup.ViewAdded += (sender, e) => AddTab(e.Data);
            host.ContentSpace.ContentGroup.ViewRemoved += (sender, e) => _tabs.TabPages.Remove(_tabs.TabPages.Cast<TabPage>().First(page => page.Tag == e.Data));
            host.ContentSpace.ContentGroup.ActiveViewChanged += (sender, e) => SelectActiveTab();
            _tabs.SelectedIndexChanged += (sender, e) =>
            {
                if (_tabs.SelectedTab != null)
                    ((CafeContentView)_tabs.SelectedTab.Tag).Show();
            };
            _tabs.ContextMenuStrip = new ContextMenuStrip();
            _tabs.ContextMenuStrip.Items.Add("Rename...", null, (sender, e) => Rename(host.ContentSpace.ContentGroup.ActiveView));
            _tabs.ContextMenuStrip.Items.Add("Close", null, (sender, e) => host.ContentSpace.ContentGroup.ActiveView.Close());
            _tabs.ContextMenuStrip.Opening += (sender, e) => e.Cancel = host.ContentSpace.ContentGroup.ActiveView == null;
            foreach (CafeContentView view in host.ContentSpace.ContentGroup.Items)
                AddTab(view);
            Application.Idle += RefreshState;
        }//end of MainWindow

        CafeRegisteredView SelectedView { get { return _views.SelectedNode != null ? _views.SelectedNode.Tag as CafeRegisteredView : null; } }

        void BuildViewTree()
        {
            foreach (CafeModule module in _host.Application.Modules)
            {
                TreeNode moduleNode = _views.Nodes.Add(module.Title);
                foreach (CafeRegisteredCategory category in _host.ContentSpace.Categories.Where(category => category.Module == module))
                {
                    TreeNode categoryNode = moduleNode.Nodes.Add(category.Title);
                    foreach (CafeRegisteredView view in _host.ContentSpace.Views.Where(view => view.Category == category))
                        categoryNode.Nodes.Add(new TreeNode(view.Title) { Tag = view, ToolTipText = view.Description });
                }
            }
            _views.ExpandAll();
            _views.SelectedNode = _views.Nodes.Cast<TreeNode>().SelectMany(node => node.Nodes.Cast<TreeNode>()).SelectMany(node => node.Nodes.Cast<TreeNode>()).FirstOrDefault();
            UpdateCreateView();
        }

        void UpdateCreateView()
        {
            CafeRegisteredView view = SelectedView;
            _createView.Enabled = view != null && view.CreateViewEnabled;
            _createViewNote.Text = view == null ? "Select a view." : view.CreateViewEnabled ? view.Description : "\"" + view.Title + "\" can't be created: not licensed.";
        }

        T CommandButton<T>(CafeCommandItem command) where T : ToolStripItem, new()
        {
            T item = new T { Text = command.Title, ToolTipText = command.Description, Tag = command };
            item.Click += (sender, e) => _host.Execute(command);
            return item;
        }

        ToolStrip BuildToolBar(CafeToolBar toolBar)
        {
            ToolStrip strip = new ToolStrip { Text = toolBar.Title };
            strip.Items.Add(new ToolStripLabel(toolBar.Title + ":"));
            strip.Items.AddRange(toolBar.Buttons.Cast<CafeCommandItem>().Select(command => CommandButton<ToolStripButton>(command)).ToArray());
            return strip;
        }

        void AddTab(CafeContentView view)
        {
            Label cover = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, BackColor = SystemColors.Control, Visible = false };
            TabPage page = new TabPage(view.Title) { Tag = view };
            page.Controls.Add(cover);
            view.View.Dock = DockStyle.Fill;
            page.Controls.Add(view.View);
            _tabs.TabPages.Add(page);
            SelectActiveTab();
        }

        void SelectActiveTab()
        {
            TabPage page = _tabs.TabPages.Cast<TabPage>().FirstOrDefault(tab => tab.Tag == _host.ContentSpace.ContentGroup.ActiveView);
            if (page != null)
                _tabs.SelectedTab = page;
        }

        void Rename(CafeContentView view)
        {
            using (Form prompt = new Form { Text = "View title", Size = new Size(320, 100), StartPosition = FormStartPosition.CenterParent })
            {
                TextBox title = new TextBox { Dock = DockStyle.Top, Text = view.Title };
                Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                prompt.Controls.AddRange(new Control[] { title, ok });
                prompt.AcceptButton = ok;
                if (prompt.ShowDialog(this) == DialogResult.OK)
                    view.UserTitle = title.Text;
            }
        }

        /// <summary>Command states, tab titles, content availability and the connection, as they are now.</summary>
        void RefreshState(object sender, EventArgs e)
        {
            foreach (ToolStripItem item in _activeViewMenu.DropDownItems.Cast<ToolStripItem>().Concat(Controls.OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>())))
            {
                CafeCommandItem command = item.Tag as CafeCommandItem;
                if (command != null)
                    item.Enabled = _host.CanExecute(command);
            }
            foreach (TabPage page in _tabs.TabPages)
            {
                CafeContentView view = (CafeContentView)page.Tag;
                string reason = view.UnavailableReason;
                page.Text = view.Title;
                page.Controls[0].Text = reason;
                page.Controls[0].Visible = reason != null;
                if (reason != null)
                    page.Controls[0].BringToFront();
            }
            _status.Items[0].Text = _host.SessionService.IsConnected ? "Connected as " + _host.Session.UserId : "Disconnected";
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            CafeContentView view = _host.ContentSpace.ContentGroup.ActiveView;
            if (e.KeyCode == Keys.F1)
                e.Handled = HelpKey.Press(this) || view != null && HelpUtilities.ShowTopicReference(view.HelpTopic);
            base.OnKeyDown(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = !_host.Close(_stateFile);
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            Application.Idle -= RefreshState;
            base.Dispose(disposing);
        }
    }//end of class MainWindow
}
