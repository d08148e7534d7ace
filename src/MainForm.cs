/*
 * Builds and runs the whole window of a ZIP utility. A sidebar picks one of four modes (compress,
 * extract, view, about), and one shared toolbar and list view change meaning with the mode.
 * SwitchMode is the single place that resets shared state (rows, selectedFiles, loadedZipPath,
 * preview) and relabels the toolbar, so each mode change starts from an empty list. In compress
 * mode selectedFiles and the rows are kept in step, and StartAction writes them into a new
 * archive. In extract and view modes ViewZipContents fills the list and records loadedZipPath,
 * which StartAction hands to ExtractZip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace CompressZipTool
{
    public class MainForm : Form
    {
        /// <summary>
        /// Marks the process as DPI-aware. Main calls it once, before any window is created.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        // Components
        private GradientPanel headerPanel;
        private Panel sidePanel;
        private Panel contentPanel;
        private Label lblTitle;
        private Label lblSubtitle;
        private Label lblStatus;
        private DarkListView fileListView;
        private Panel previewPanel;
        private Label lblPreviewTitle;
        private Label lblPreviewName;
        private Label lblPreviewSize;
        private Label lblPreviewCompressed;
        private Label lblPreviewRatio;
        private Label lblPreviewType;
        private Label lblPreviewArchive;
        private ModernButton btnTogglePreview;
        private ModernButton btnCompress;
        private ModernButton btnExtract;
        private ModernButton btnView;
        private ModernButton btnAbout;
        private ModernButton btnAdd;
        private ModernButton btnRemove;
        private ModernButton btnStart;
        private ModernButton btnClear;

        /// <summary>
        /// Full paths queued for compression. AddFileToList appends a path and its row together, so
        /// index i here matches row i of fileListView, which the Remove handler relies on.
        /// </summary>
        private List<string> selectedFiles = new List<string>();
        /// <summary>
        /// Compared by exact string everywhere. A value other than these four matches no branch in
        /// SwitchMode or StartAction.
        /// </summary>
        private string currentMode = "compress"; // compress, extract, view, about
        /// <summary>
        /// An empty string means no archive is loaded. UpdateStatus and StartAction test against
        /// "", never null.
        /// </summary>
        private string loadedZipPath = "";
        /// <summary>
        /// The selection handler fills the details panel only while this is true.
        /// </summary>
        private bool previewVisible = false;

        /// <summary>
        /// The controls are built first, then the icon is set, then the launch arguments are
        /// applied. The argument handling calls SwitchMode and the list methods, which need the
        /// controls to exist.
        /// </summary>
        public MainForm(string[] args)
        {
            this.Text = "Compress ZIP Tool";
            this.Size = new Size(900, 600);
            this.MinimumSize = new Size(800, 550);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.BackColor = Color.FromArgb(15, 23, 42);
            this.Font = new Font("Segoe UI", 10f);
            this.DoubleBuffered = true;

            BuildUI();

            // Set Icon
            try
            {
                // The icon comes from an image beside the executable. If the image is missing or
                // unreadable, the catch below swallows the error and the form keeps its default
                // icon.
                string iconFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Compress-Zip-File-logo.jpg");
                if (File.Exists(iconFile))
                {
                    using (var img = new Bitmap(iconFile))
                    {
                        // GetHicon makes a native icon handle from the bitmap, which
                        // Icon.FromHandle wraps. The bitmap itself is disposed when the using
                        // block ends.
                        this.Icon = Icon.FromHandle(img.GetHicon());
                    }
                }
            }
            catch { }

            // Handle launch arguments
            if (args != null && args.Length > 0)
            {
                // A flag needs at least one path after it. A lone argument, or an unknown first
                // argument, falls to the last branch, which treats it as a path. For example,
                // "--compress a.txt b.txt" queues both files, and "report.zip" alone opens view
                // mode.
                string firstArg = args[0];
                if (args.Length >= 2 && firstArg == "--compress")
                {
                    SwitchMode("compress");
                    for (int i = 1; i < args.Length; i++)
                    {
                        // Paths that are not existing files are skipped without a message.
                        if (File.Exists(args[i])) AddFileToList(args[i]);
                    }
                }
                else if (args.Length >= 2 && firstArg == "--extract")
                {
                    SwitchMode("extract");
                    // ExtractZip opens its folder dialog at once. This is still inside the
                    // constructor, so the dialog appears before the main form is shown.
                    if (File.Exists(args[1])) ExtractZip(args[1]);
                }
                else if (args.Length >= 2 && firstArg == "--view")
                {
                    SwitchMode("view");
                    if (File.Exists(args[1])) ViewZipContents(args[1]);
                }
                else
                {
                    // A bare existing path picks its mode by extension: ".zip" in any case opens
                    // view mode, and anything else is queued for compression. A missing path
                    // leaves the initial state untouched.
                    if (File.Exists(firstArg))
                    {
                        if (firstArg.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                        {
                            SwitchMode("view");
                            ViewZipContents(firstArg);
                        }
                        else
                        {
                            SwitchMode("compress");
                            AddFileToList(firstArg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates every control and wires all handlers, but sets no mode. The compress look at
        /// start comes from the property values here and the currentMode default.
        /// </summary>
        private void BuildUI()
        {
            // ========================================
            // HEADER
            // ========================================
            headerPanel = new GradientPanel
            {
                Dock = DockStyle.Top,
                Height = 80,
                ColorTop = Color.FromArgb(37, 99, 235),
                ColorBottom = Color.FromArgb(29, 78, 216)
            };

            lblTitle = new Label
            {
                Text = "Compress ZIP Tool",
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 20f, FontStyle.Bold),
                Location = new Point(25, 12),
                AutoSize = true,
                BackColor = Color.Transparent
            };

            lblSubtitle = new Label
            {
                Text = "Create, Extract & View ZIP Archives",
                ForeColor = Color.FromArgb(191, 219, 254),
                Font = new Font("Segoe UI", 9f),
                Location = new Point(27, 50),
                AutoSize = true,
                BackColor = Color.Transparent
            };

            // Both labels have transparent backgrounds so the header gradient shows behind them.
            headerPanel.Controls.Add(lblTitle);
            headerPanel.Controls.Add(lblSubtitle);

            // ========================================
            // SIDEBAR
            // ========================================
            sidePanel = new Panel
            {
                Dock = DockStyle.Left,
                Width = 180,
                BackColor = Color.FromArgb(15, 23, 42)
            };

            Label lblToolsHeader = new Label
            {
                Text = "TOOLS",
                Dock = DockStyle.Top,
                Height = 35,
                ForeColor = Color.FromArgb(100, 116, 139),
                Font = new Font("Segoe UI", 8f, FontStyle.Bold),
                TextAlign = ContentAlignment.BottomLeft,
                Padding = new Padding(15, 0, 0, 5)
            };

            // CreateSideButton gives all four side buttons the same height, docking, colours and
            // font.
            btnCompress = CreateSideButton("  Create ZIP");
            btnExtract = CreateSideButton("  Extract ZIP");
            btnView = CreateSideButton("  View ZIP");
            btnAbout = CreateSideButton("  About");

            // Compress starts highlighted to match the initial currentMode. SwitchMode moves the
            // highlight later.
            btnCompress.BackColor = Color.FromArgb(37, 99, 235);

            btnCompress.Click += (s, e) => SwitchMode("compress");
            btnExtract.Click += (s, e) => SwitchMode("extract");
            btnView.Click += (s, e) => SwitchMode("view");
            btnAbout.Click += (s, e) => SwitchMode("about");

            // Docked controls are laid out from the last added to the first. Adding them in
            // reverse order therefore gives, from the top: TOOLS, Create, Extract, View, About.
            sidePanel.Controls.Add(btnAbout);
            sidePanel.Controls.Add(btnView);
            sidePanel.Controls.Add(btnExtract);
            sidePanel.Controls.Add(btnCompress);
            sidePanel.Controls.Add(lblToolsHeader);

            // ========================================
            // CONTENT AREA
            // ========================================
            contentPanel = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(22, 30, 46),
                Padding = new Padding(20)
            };

            // Toolbar
            Panel toolbar = new Panel
            {
                Dock = DockStyle.Top,
                Height = 55,
                BackColor = Color.Transparent
            };

            // The toolbar buttons use fixed pixel positions inside the toolbar, with no docking.
            btnAdd = new ModernButton
            {
                Text = "+ Add Files",
                BackColor = Color.FromArgb(37, 99, 235),
                HoverColor = Color.FromArgb(59, 130, 246),
                Size = new Size(130, 40),
                Location = new Point(0, 5)
            };

            btnRemove = new ModernButton
            {
                Text = "Remove",
                BackColor = Color.FromArgb(100, 116, 139),
                HoverColor = Color.FromArgb(71, 85, 105),
                Size = new Size(100, 40),
                Location = new Point(140, 5)
            };

            btnClear = new ModernButton
            {
                Text = "Clear All",
                BackColor = Color.FromArgb(100, 116, 139),
                HoverColor = Color.FromArgb(71, 85, 105),
                Size = new Size(100, 40),
                Location = new Point(250, 5)
            };

            // SwitchMode replaces this caption and both colours for each mode.
            btnStart = new ModernButton
            {
                Text = "START ZIP",
                BackColor = Color.FromArgb(22, 163, 74),
                HoverColor = Color.FromArgb(21, 128, 61),
                Size = new Size(160, 40),
                Location = new Point(520, 5)
            };

            toolbar.Controls.AddRange(new Control[] { btnAdd, btnRemove, btnClear, btnStart });

            // ListView
            fileListView = new DarkListView();
            // The list is added to contentPanel before the toolbar and preview panel. Because
            // later-added controls dock first, those two take the top and bottom edges, and the
            // list fills the space left between them.
            fileListView.Dock = DockStyle.Fill;

            // Columns
            fileListView.Columns.Add("  File Name", 280);
            // Every row in every mode carries three subitems under these columns. The preview
            // handler reads them by index 1 to 3.
            fileListView.Columns.Add("Size", 100);
            fileListView.Columns.Add("Type", 100);
            fileListView.Columns.Add("Location / Info", 200);

            // Drag & Drop
            fileListView.AllowDrop = true;
            // Only file drops are accepted. Any other data leaves the effect at none, so the drop
            // is refused.
            fileListView.DragEnter += (s, e) =>
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop)) e.Effect = DragDropEffects.Copy;
            };
            // Files are queued in drop order until the first .zip, which switches to view mode and
            // opens that archive. Files queued before it are cleared by SwitchMode, and files
            // after it are not read. For example, dropping a.txt, b.zip and c.txt ends in view
            // mode showing only b.zip.
            fileListView.DragDrop += (s, e) =>
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string f in files)
                {
                    if (f.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        SwitchMode("view");
                        ViewZipContents(f);
                        return;
                    }
                    // AddFileToList skips folders and paths already queued.
                    AddFileToList(f);
                }
            };

            // Button Events
            btnAdd.Click += (s, e) => HandleAdd();
            // Each selected row's path is removed by that row's index while the row is still in
            // the list, and then the row itself is removed. Rows past the end of selectedFiles,
            // such as archive entries, lose only their row.
            btnRemove.Click += (s, e) =>
            {
                if (fileListView.SelectedItems.Count > 0)
                {
                    foreach (ListViewItem item in fileListView.SelectedItems)
                    {
                        if (item.Index < selectedFiles.Count) selectedFiles.RemoveAt(item.Index);
                        fileListView.Items.Remove(item);
                    }
                    UpdateStatus();
                }
            };
            // Clear All empties the queue, the rows and the loaded archive, but keeps the current
            // mode.
            btnClear.Click += (s, e) =>
            {
                selectedFiles.Clear();
                fileListView.Items.Clear();
                loadedZipPath = "";
                UpdateStatus();
            };
            btnStart.Click += (s, e) => StartAction();

            // SwitchMode makes this button visible only in view mode.
            btnTogglePreview = new ModernButton
            {
                Text = "Preview",
                BackColor = Color.FromArgb(124, 58, 237),
                HoverColor = Color.FromArgb(109, 40, 217),
                Size = new Size(100, 40),
                Location = new Point(410, 5),
                Visible = false
            };

            toolbar.Controls.Add(btnTogglePreview);

            contentPanel.Controls.Add(fileListView);
            contentPanel.Controls.Add(toolbar);

            // ========================================
            // PREVIEW / DETAILS PANEL
            // ========================================
            previewPanel = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 160,
                BackColor = Color.FromArgb(15, 23, 42),
                Visible = false,
                Padding = new Padding(15)
            };

            // The details labels sit in two columns at fixed positions. The selection handler is
            // the only code that fills their text.
            lblPreviewTitle = new Label
            {
                Text = "FILE DETAILS",
                Location = new Point(15, 10),
                AutoSize = true,
                ForeColor = Color.FromArgb(96, 165, 250),
                Font = new Font("Segoe UI", 10f, FontStyle.Bold),
                BackColor = Color.Transparent
            };

            lblPreviewName = new Label
            {
                Text = "",
                Location = new Point(15, 38),
                Size = new Size(650, 20),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 11f, FontStyle.Bold),
                BackColor = Color.Transparent
            };

            lblPreviewSize = new Label
            {
                Text = "",
                Location = new Point(15, 65),
                AutoSize = true,
                ForeColor = Color.FromArgb(203, 213, 225),
                BackColor = Color.Transparent
            };

            lblPreviewCompressed = new Label
            {
                Text = "",
                Location = new Point(15, 88),
                AutoSize = true,
                ForeColor = Color.FromArgb(203, 213, 225),
                BackColor = Color.Transparent
            };

            lblPreviewRatio = new Label
            {
                Text = "",
                Location = new Point(300, 65),
                AutoSize = true,
                ForeColor = Color.FromArgb(74, 222, 128),
                Font = new Font("Segoe UI", 9f, FontStyle.Bold),
                BackColor = Color.Transparent
            };

            lblPreviewType = new Label
            {
                Text = "",
                Location = new Point(300, 88),
                AutoSize = true,
                ForeColor = Color.FromArgb(203, 213, 225),
                BackColor = Color.Transparent
            };

            lblPreviewArchive = new Label
            {
                Text = "",
                Location = new Point(15, 111),
                AutoSize = true,
                ForeColor = Color.FromArgb(148, 163, 184),
                BackColor = Color.Transparent
            };

            previewPanel.Controls.AddRange(new Control[] {
                lblPreviewTitle, lblPreviewName, lblPreviewSize, lblPreviewCompressed,
                lblPreviewRatio, lblPreviewType, lblPreviewArchive
            });

            contentPanel.Controls.Add(previewPanel);

            // Toggling only shows or hides the panel. The labels keep their last text until
            // another selection fills them.
            btnTogglePreview.Click += (s, e) =>
            {
                previewVisible = !previewVisible;
                previewPanel.Visible = previewVisible;
                btnTogglePreview.Text = previewVisible ? "Hide" : "Preview";
            };

            // Update preview panel when selecting item in ZIP view
            fileListView.SelectedIndexChanged += (s, e) =>
            {
                // The panel is filled only in view mode, with something selected, and while the
                // panel is shown. Turning the panel on therefore shows the earlier text until
                // another item is selected.
                if (currentMode == "view" && fileListView.SelectedItems.Count > 0 && previewVisible)
                {
                    ListViewItem item = fileListView.SelectedItems[0];
                    // Trim drops the two-space indent that every row text carries.
                    lblPreviewName.Text = item.Text.Trim();
                    lblPreviewSize.Text = "Original Size: " + item.SubItems[1].Text;
                    // Subitem 3 holds the compressed size with the saved percentage, as
                    // ViewZipContents formats it.
                    lblPreviewCompressed.Text = "Compressed: " + item.SubItems[3].Text;
                    string ext = item.SubItems[2].Text;
                    // An entry with no extension has an empty Type column, shown here as Unknown.
                    lblPreviewType.Text = "Type: " + (ext != "" ? ext + " File" : "Unknown");
                    lblPreviewRatio.Text = "Compression: " + item.SubItems[3].Text;
                    // ViewZipContents sets loadedZipPath, so in view mode it names the archive
                    // these rows came from.
                    lblPreviewArchive.Text = "Inside archive: " + Path.GetFileName(loadedZipPath);
                }
            };

            // ========================================
            // STATUS BAR
            // ========================================
            lblStatus = new Label
            {
                Dock = DockStyle.Bottom,
                Height = 30,
                BackColor = Color.FromArgb(15, 23, 42),
                ForeColor = Color.FromArgb(148, 163, 184),
                Text = "  Ready  |  Drag & Drop files  |  zipdesk.example",
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Segoe UI", 8f)
            };

            // ========================================
            // ASSEMBLE
            // ========================================
            this.Controls.Add(contentPanel);
            // Docking runs from the last added control: the status bar takes the bottom edge, the
            // header the top, the sidebar the left between them, and contentPanel fills the rest.
            this.Controls.Add(sidePanel);
            this.Controls.Add(headerPanel);
            this.Controls.Add(lblStatus);
        }

        /// <summary>
        /// Docking each button to the top stacks it in the sidebar. Add order then decides the
        /// final sequence.
        /// </summary>
        private ModernButton CreateSideButton(string text)
        {
            return new ModernButton
            {
                Text = text,
                Dock = DockStyle.Top,
                Height = 45,
                BackColor = Color.FromArgb(30, 41, 59),
                HoverColor = Color.FromArgb(51, 65, 85),
                ForeColor = Color.FromArgb(203, 213, 225),
                Font = new Font("Segoe UI", 10f)
            };
        }

        // ========================================
        // MODE SWITCHING
        // ========================================
        private void SwitchMode(string mode)
        {
            // Every mode change wipes the rows, the queue and the loaded archive, and hides the
            // preview. Nothing from one mode carries into another, and choosing the current mode
            // again also clears it.
            currentMode = mode;
            fileListView.Items.Clear();
            selectedFiles.Clear();
            loadedZipPath = "";
            previewPanel.Visible = false;
            previewVisible = false;
            btnTogglePreview.Visible = (mode == "view");
            btnTogglePreview.Text = "Preview";

            // Reset side buttons
            btnCompress.BackColor = Color.FromArgb(30, 41, 59);
            // All four side buttons return to the idle colour before the chosen one is highlighted
            // below.
            btnExtract.BackColor = Color.FromArgb(30, 41, 59);
            btnView.BackColor = Color.FromArgb(30, 41, 59);
            btnAbout.BackColor = Color.FromArgb(30, 41, 59);

            // About mode changes no toolbar captions, so they stay as the previous mode left them.
            // ShowAbout then fills the list with fixed rows.
            if (mode == "compress")
            {
                btnCompress.BackColor = Color.FromArgb(37, 99, 235);
                btnAdd.Text = "+ Add Files";
                btnStart.Text = "COMPRESS";
                btnStart.BackColor = Color.FromArgb(22, 163, 74);
                btnStart.HoverColor = Color.FromArgb(21, 128, 61);
                lblSubtitle.Text = "Select files and create a ZIP archive";
            }
            else if (mode == "extract")
            {
                btnExtract.BackColor = Color.FromArgb(37, 99, 235);
                // Extract and view both use the Add button to open an archive, through HandleAdd.
                btnAdd.Text = "Open ZIP";
                btnStart.Text = "EXTRACT ALL";
                btnStart.BackColor = Color.FromArgb(234, 88, 12);
                btnStart.HoverColor = Color.FromArgb(194, 65, 12);
                lblSubtitle.Text = "Open a ZIP file and extract its contents";
            }
            else if (mode == "view")
            {
                btnView.BackColor = Color.FromArgb(37, 99, 235);
                btnAdd.Text = "Open ZIP";
                btnStart.Text = "EXTRACT SELECTED";
                btnStart.BackColor = Color.FromArgb(124, 58, 237);
                btnStart.HoverColor = Color.FromArgb(109, 40, 217);
                lblSubtitle.Text = "Browse and inspect ZIP archive contents";
            }
            else if (mode == "about")
            {
                btnAbout.BackColor = Color.FromArgb(37, 99, 235);
                lblSubtitle.Text = "About Compress ZIP Tool";
                ShowAbout();
            }

            // UpdateStatus runs last so the status bar matches the now-empty queue, or shows the
            // archive rows.
            UpdateStatus();
        }

        /// <summary>
        /// Compress mode picks any number of files to queue. Every other mode, about included,
        /// picks one archive and lists it through ViewZipContents.
        /// </summary>
        private void HandleAdd()
        {
            if (currentMode == "compress")
            {
                OpenFileDialog ofd = new OpenFileDialog
                {
                    Multiselect = true,
                    Title = "Select Files to Compress"
                };
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    foreach (string f in ofd.FileNames) AddFileToList(f);
                }
            }
            else
            {
                // Whatever the filter admits, ViewZipContents opens the file with
                // ZipFile.OpenRead. A file that is not a ZIP archive therefore ends in its error
                // message box.
                OpenFileDialog ofd = new OpenFileDialog
                {
                    Filter = "ZIP Files|*.zip|All Archives|*.zip;*.rar;*.7z;*.tar;*.gz",
                    Title = "Select ZIP Archive"
                };
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // ViewZipContents sets loadedZipPath, which extract mode then uses as the
                    // archive for "EXTRACT ALL".
                    ViewZipContents(ofd.FileName);
                }
            }
        }

        /// <summary>
        /// Adds a path only once, using an exact, case-sensitive match, and only if it is an
        /// existing file. Other paths are ignored without a message. The path and its row are added
        /// at the same moment, so both lists stay in the same order.
        /// </summary>
        private void AddFileToList(string path)
        {
            if (!selectedFiles.Contains(path) && File.Exists(path))
            {
                selectedFiles.Add(path);
                FileInfo fi = new FileInfo(path);
                // The row text is the file name with a two-space indent. The Type column is the
                // upper-case extension without its dot, so "photo.jpg" gives "JPG". The last
                // column is the containing folder.
                ListViewItem item = new ListViewItem("  " + fi.Name);
                item.SubItems.Add(FormatSize(fi.Length));
                item.SubItems.Add(fi.Extension.ToUpper().Replace(".", ""));
                item.SubItems.Add(fi.DirectoryName);
                fileListView.Items.Add(item);
                UpdateStatus();
            }
        }

        /// <summary>
        /// Uses 1024-based units with integer division, so values are truncated, not rounded. For
        /// example, 1,572,864 bytes (1.5 MB) shows as "1 MB", and 1023 bytes stays "1023 B".
        /// </summary>
        private string FormatSize(long bytes)
        {
            // The long literal keeps the threshold arithmetic in 64 bits.
            if (bytes >= 1024L * 1024 * 1024) return (bytes / (1024L * 1024 * 1024)) + " GB";
            if (bytes >= 1024L * 1024) return (bytes / (1024L * 1024)) + " MB";
            if (bytes >= 1024) return (bytes / 1024) + " KB";
            return bytes + " B";
        }

        /// <summary>
        /// Chooses one of three texts. In view mode with an archive loaded it gives the entry
        /// count; otherwise a non-empty queue gives the file count and total size; otherwise it
        /// shows the Ready text.
        /// </summary>
        private void UpdateStatus()
        {
            if (currentMode == "view" && loadedZipPath != "")
            {
                lblStatus.Text = "  Viewing: " + Path.GetFileName(loadedZipPath) + "  |  " + fileListView.Items.Count + " entries";
            }
            else if (selectedFiles.Count > 0)
            {
                long totalSize = 0;
                foreach (string f in selectedFiles)
                {
                    // Sizes are re-read from disk on every call, and a file deleted since being
                    // queued adds nothing. For example, 600 KB plus 500 KB is 1,126,400 bytes,
                    // which FormatSize shows as "1 MB".
                    if (File.Exists(f)) totalSize += new FileInfo(f).Length;
                }
                lblStatus.Text = "  " + selectedFiles.Count + " files  |  Total: " + FormatSize(totalSize) + "  |  Mode: " + currentMode.ToUpper();
            }
            else
            {
                lblStatus.Text = "  Ready  |  Drag & Drop files  |  zipdesk.example";
            }
        }

        // ========================================
        // ACTIONS
        // ========================================
        private void StartAction()
        {
            // Compress writes the queue to a new archive. Extract and view both pass the whole
            // loaded archive to ExtractZip, and about mode does nothing.
            if (currentMode == "compress")
            {
                if (selectedFiles.Count == 0)
                {
                    MessageBox.Show("Please add files first!", "Compress ZIP Tool", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                SaveFileDialog sfd = new SaveFileDialog
                {
                    Filter = "ZIP Files|*.zip",
                    FileName = "Archive.zip",
                    Title = "Save ZIP Archive"
                };

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        lblStatus.Text = "  Compressing...";
                        // Compression runs on the UI thread and blocks the window until it
                        // finishes. DoEvents lets the status text paint before that starts.
                        Application.DoEvents();

                        // The save dialog has already confirmed any overwrite, so an existing
                        // file at the chosen path is replaced.
                        using (ZipArchive archive = new ZipArchive(File.Create(sfd.FileName), ZipArchiveMode.Create))
                        {
                            // Names are compared case-insensitively, so "A.txt" and "a.txt" count
                            // as a clash inside one archive.
                            HashSet<string> entryNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                            foreach (string file in selectedFiles)
                            {
                                if (File.Exists(file))
                                {
                                    // Entries are named by file name only, with no folders. A name
                                    // already taken gets a number, as in "name (2).txt".
                                    string entryName = Path.GetFileName(file);
                                    // Add returns false for a name already taken, so the loop
                                    // tries " (2)", " (3)" and so on until one is free. For
                                    // example, three queued files all named report.txt become
                                    // report.txt, report (2).txt and report (3).txt.
                                    for (int n = 2; !entryNames.Add(entryName); n++)
                                        entryName = Path.GetFileNameWithoutExtension(file) + " (" + n + ")" + Path.GetExtension(file);
                                    archive.CreateEntryFromFile(file, entryName);
                                }
                            }
                        }

                        // The size is read after the using block has disposed the archive, so the
                        // file is complete and closed by then.
                        FileInfo result = new FileInfo(sfd.FileName);
                        MessageBox.Show(
                            "ZIP Created Successfully!\n\nSaved: " + sfd.FileName + "\nSize: " + FormatSize(result.Length),
                            "Compress ZIP Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        lblStatus.Text = "  Done! ZIP saved at: " + sfd.FileName;
                    }
                    catch (Exception ex)
                    {
                        // Any exception from creating the file or writing an entry ends here, with
                        // only its message shown.
                        MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            else if (currentMode == "extract")
            {
                // With nothing loaded, extract mode asks for an archive directly. Cancelling that
                // dialog returns without extracting.
                if (loadedZipPath == "")
                {
                    OpenFileDialog ofd = new OpenFileDialog { Filter = "ZIP Files|*.zip" };
                    if (ofd.ShowDialog() == DialogResult.OK) loadedZipPath = ofd.FileName;
                    else return;
                }
                ExtractZip(loadedZipPath);
            }
            else if (currentMode == "view")
            {
                // View mode needs an archive already listed. Its extraction then covers the whole
                // archive, not only the selected rows.
                if (loadedZipPath == "")
                {
                    MessageBox.Show("Open a ZIP file first!", "Compress ZIP Tool");
                    return;
                }
                ExtractZip(loadedZipPath);
            }
        }

        /// <summary>
        /// Asks for a destination folder and extracts every entry there with
        /// ZipFile.ExtractToDirectory. Cancelling the folder dialog does nothing. Any exception,
        /// such as a file that already exists in the destination, is shown as an error message.
        /// </summary>
        private void ExtractZip(string zipPath)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog { Description = "Select folder to extract files into" };
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    lblStatus.Text = "  Extracting...";
                    Application.DoEvents();
                    ZipFile.ExtractToDirectory(zipPath, fbd.SelectedPath);
                    MessageBox.Show(
                        "Extracted Successfully!\n\nLocation: " + fbd.SelectedPath,
                        "Compress ZIP Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    lblStatus.Text = "  Extracted to: " + fbd.SelectedPath;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Replaces the list with the archive's file entries. zipPath is recorded before the
        /// archive is opened, so loadedZipPath stays set even if reading fails.
        /// </summary>
        private void ViewZipContents(string zipPath)
        {
            fileListView.Items.Clear();
            selectedFiles.Clear();
            loadedZipPath = zipPath;

            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(zipPath))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Entries whose full name ends in a slash are folder entries and get no
                        // row.
                        if (entry.FullName.EndsWith("/")) continue; // skip dirs
                        ListViewItem item = new ListViewItem("  " + entry.FullName);
                        item.SubItems.Add(FormatSize(entry.Length));
                        string ext = Path.GetExtension(entry.FullName);
                        // Path.GetExtension returns an empty string when there is no extension,
                        // and that is left as it is.
                        if (ext.Length > 0) ext = ext.ToUpper().Replace(".", "");
                        item.SubItems.Add(ext); // Type
                        long ratio = 0;
                        // The saved percentage uses integer arithmetic: a 1000-byte entry stored
                        // in 250 bytes gives 100 - 25000/1000 = 75. Empty entries keep 0, so there
                        // is no division by zero. An entry stored larger than its size gives a
                        // negative figure.
                        if (entry.Length > 0) ratio = 100 - ((entry.CompressedLength * 100) / entry.Length);
                        item.SubItems.Add(FormatSize(entry.CompressedLength) + " (" + ratio + "% saved)");
                        fileListView.Items.Add(item);
                    }
                }
                // The subtitle is set only after every entry has been read, so a failing archive
                // leaves the earlier subtitle.
                lblSubtitle.Text = "Viewing: " + Path.GetFileName(zipPath);
                UpdateStatus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Error");
            }
        }

        /// <summary>
        /// Fills the list with fixed four-column rows. selectedFiles stays empty, so these rows
        /// have no backing paths.
        /// </summary>
        private void ShowAbout()
        {
            fileListView.Items.Clear();
            string[][] info = new string[][] {
                new string[] { "  Compress ZIP Tool", "v1.0.0", "", "Native Windows Desktop App" },
                new string[] { "  Website", "", "", "https://zipdesk.example" },
                new string[] { "  Features", "", "", "Create ZIP, Extract ZIP, View ZIP" },
                new string[] { "  Drag & Drop", "", "", "Drop files directly to compress" },
                new string[] { "  Shell Integration", "", "", "Right-click any file to compress" },
                new string[] { "  Extension", "", "", ".zip files open with this tool" },
                new string[] { "  Technology", "", "", "C# .NET Framework (Native Build)" },
                new string[] { "  License", "", "", "Free for personal & commercial use" }
            };
            foreach (var row in info)
            {
                ListViewItem item = new ListViewItem(row[0]);
                item.SubItems.Add(row[1]);
                item.SubItems.Add(row[2]);
                item.SubItems.Add(row[3]);
                fileListView.Items.Add(item);
            }
        }

        /// <summary>
        /// WinForms dialogs need a single-threaded apartment, which this attribute gives the main
        /// thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // DPI awareness has to be set before any window exists. A failure of the native call
            // is ignored.
            try { SetProcessDPIAware(); } catch { }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args));
        }
    }
}
