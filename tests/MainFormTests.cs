/*
 * Tests that open MainForm on a separate STA thread, click its buttons and read its list, status
 * label and preview panel, then check the zip files it writes or extracts. Each test builds its
 * files under a fresh temporary folder holding a sample archive, and Dispose removes that folder.
 * A Dialogs object must be created before the click that raises a dialog, because its timer is
 * what answers file, folder and message dialogs while they run modally. Ui waits up to a minute
 * for each test body and rethrows any failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CompressZipTool;
using Xunit;

/// <summary>
/// Drives MainForm through its own controls, as a user would, on a thread of its own that must end
/// within a minute. Under Mono the common dialogs and message boxes are forms in
/// Application.OpenForms, and Dialogs answers them from a timer.
/// </summary>
public class MainFormTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty folder.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), "czt-" + Guid.NewGuid().ToString("N"));
    private readonly string zip;

    public MainFormTests()
    {
        Directory.CreateDirectory(dir);
        zip = Path.Combine(dir, "sample.zip");
        // The archive holds an explicit directory entry "docs/" and three files, so tests can
        // count four entries against the three the form lists.
        using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            archive.CreateEntry("docs/");
            Write(archive, "docs/readme.txt", "read me");
            Write(archive, "LICENSE", "x");
            Write(archive, "big.txt", new string('a', 10000));
        }
    }

    public void Dispose() { Directory.Delete(dir, true); }

    private static void Write(ZipArchive archive, string name, string text)
    {
        // Disposing the writer closes the entry stream, which is what commits the text to the
        // entry before the next entry is created.
        using (StreamWriter w = new StreamWriter(archive.CreateEntry(name).Open())) w.Write(text);
    }

    private string MakeFile(string name, int length)
    {
        string path = Path.Combine(dir, name);
        // One 'z' per character written as UTF-8 without a byte-order mark gives a file of exactly
        // `length` bytes, so a length of 20 shows as "20 B".
        File.WriteAllText(path, new string('z', length));
        return path;
    }

    // ---------------- jobs ----------------

    [Fact]
    public void StartShowsToolsAndIdleStatus() => Ui(() =>
    {
        MainForm form = Open();
        foreach (string tool in new[] { "TOOLS", "Create ZIP", "Extract ZIP", "View ZIP", "About" })
            Assert.Contains(All<Control>(form), c => c.Text.Trim() == tool);
        Assert.Equal("  Ready  |  Drag & Drop files  |  zipdesk.example", Status(form).Text);
    });

    [Fact]
    public void CreateZipQueuesRemovesAndCompresses() => Ui(() =>
    {
        string a = MakeFile("a.txt", 10), b = MakeFile("b.log", 20), c = MakeFile("c.md", 30);
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        string sameName = MakeFile(Path.Combine("sub", "b.log"), 20);
        string output = MakeFile("out.zip", 5);
        MainForm form = Open("--compress", a, b, c, sameName);
        ListView list = List(form);
        // The columns are name, size, type and containing folder.
        Assert.Equal(new[] { "a.txt", "10 B", "TXT", dir }, list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text.Trim()));

        // Selecting a.txt and c.md and removing them leaves both b.log files, from the two
        // folders.
        list.Items[0].Selected = true;
        list.Items[2].Selected = true;
        Click(form, "Remove");
        Assert.Equal(new[] { "b.log", "b.log" }, list.Items.Cast<ListViewItem>().Select(i => i.Text.Trim()));
        // The two remaining b.log files are 20 bytes each, so the total is 40 B.
        Assert.StartsWith("  2 files  |  Total: 40 B", Status(form).Text);

        // The chosen .zip already exists and the overwrite is confirmed; the two b.log files get
        // distinct entry names, so the archive extracts whole.
        Dialogs dialogs = new Dialogs { Save = output };
        Click(form, "COMPRESS");
        using (ZipArchive archive = ZipFile.OpenRead(output))
        {
            Assert.Equal(new[] { "b.log", "b (2).log" }, archive.Entries.Select(e => e.FullName));
            using (StreamReader r = new StreamReader(archive.Entries[0].Open())) Assert.Equal(new string('z', 20), r.ReadToEnd());
        }
        ZipFile.ExtractToDirectory(output, Path.Combine(dir, "unzipped"));
        Assert.Equal("  Done! ZIP saved at: " + output, Status(form).Text);

        Click(form, "Clear All");
        File.Delete(output);
        Click(form, "COMPRESS");
        // The Dialogs timer from above is still running, so this message box is answered and its
        // text recorded.
        Assert.Equal("Please add files first!", dialogs.Messages.Last());
        Assert.False(File.Exists(output));
    });

    [Fact]
    public void ExtractZipOpensAndExtractsAll() => Ui(() =>
    {
        string dest = Directory.CreateDirectory(Path.Combine(dir, "dest")).FullName;
        MainForm form = Open();
        Click(form, "Extract ZIP");
        Dialogs dialogs = new Dialogs { Open = zip };
        Click(form, "Open ZIP");
        // Three rows for four entries: the "docs/" directory entry is not listed.
        Assert.Equal(3, List(form).Items.Count);

        // With Open cleared, any open-file dialog would be cancelled, while the folder dialog for
        // extraction receives dest.
        dialogs.Open = null;
        dialogs.Folder = dest;
        Click(form, "EXTRACT ALL");
        Assert.True(Directory.Exists(Path.Combine(dest, "docs")));
        Assert.Equal("read me", File.ReadAllText(Path.Combine(dest, "docs", "readme.txt")));
        Assert.Equal(new string('a', 10000), File.ReadAllText(Path.Combine(dest, "big.txt")));
        Assert.Equal("  Extracted to: " + dest, Status(form).Text);

        // A second extraction into a folder that now holds the same files must end in an error
        // message and must not report success.
        Click(form, "EXTRACT ALL");
        Assert.StartsWith("Error: ", dialogs.Messages.Last());
        Assert.False(Status(form).Text.StartsWith("  Extracted to"));
    });

    [Fact]
    public void ViewZipListsPreviewsAndExtracts() => Ui(() =>
    {
        string dest = Directory.CreateDirectory(Path.Combine(dir, "dest")).FullName;
        MainForm form = Open("--view", zip);
        ListView list = List(form);
        Assert.Equal(new[] { "docs/readme.txt", "LICENSE", "big.txt" }, list.Items.Cast<ListViewItem>().Select(i => i.Text.Trim()));
        Assert.Equal("TXT", list.Items[2].SubItems[2].Text);
        // 10000 repeated characters shrink, giving a positive saving, while the 1-byte LICENSE
        // grows and shows a negative one.
        Assert.Matches(@"^\d+ B \(\d+% saved\)$", list.Items[2].SubItems[3].Text);
        Assert.Matches(@"^\d+ B \(-\d+% saved\)$", list.Items[1].SubItems[3].Text);

        // Preview is switched on before the selection, so selecting the row is what fills the
        // panel.
        Click(form, "Preview");
        list.Items[1].Selected = true;
        string compressed = list.Items[1].SubItems[3].Text;
        Assert.Equal(new[] { "FILE DETAILS", "LICENSE", "Original Size: 1 B", "Compressed: " + compressed, "Compression: " + compressed,
            "Type: Unknown", "Inside archive: sample.zip" }, Preview(form));

        Dialogs dialogs = new Dialogs { Folder = dest };
        Click(form, "EXTRACT SELECTED");
        Assert.Equal("x", File.ReadAllText(Path.Combine(dest, "LICENSE")));

        // Pressing View ZIP again leaves no archive open, so extracting a selection is refused.
        Click(form, "View ZIP");
        Click(form, "EXTRACT SELECTED");
        Assert.Equal("Open a ZIP file first!", dialogs.Messages.Last());
    });

    [Fact]
    public void AboutListsTheToolsFacts() => Ui(() =>
    {
        MainForm form = Open();
        Click(form, "About");
        Assert.Equal(8, List(form).Items.Count);
        Assert.Equal("v1.0.0", List(form).Items[0].SubItems[1].Text);
    });

    [Fact]
    public void LaunchFormsPickTheirMode() => Ui(() =>
    {
        // A lone .zip argument opens the viewer, a lone existing file is queued for compression,
        // and a path that does not exist queues nothing.
        MainForm viewer = Open(zip);
        Assert.Equal("  Viewing: sample.zip  |  3 entries", Status(viewer).Text);

        MainForm queued = Open(MakeFile("notes.txt", 5));
        Assert.Single(List(queued).Items.Cast<ListViewItem>());
        Assert.EndsWith("Mode: COMPRESS", Status(queued).Text);

        MainForm missing = Open(Path.Combine(dir, "missing.txt"));
        Assert.Empty(List(missing).Items.Cast<ListViewItem>());

        string dest = Directory.CreateDirectory(Path.Combine(dir, "dest")).FullName;
        // The Dialogs object is not kept; its running timer still answers the folder dialog that
        // --extract raises.
        new Dialogs { Folder = dest };
        Open("--extract", zip);
        Assert.Equal("read me", File.ReadAllText(Path.Combine(dest, "docs", "readme.txt")));
    });

    [Fact]
    public void DropQueuesFilesOrOpensZip() => Ui(() =>
    {
        MainForm form = Open();
        string a = MakeFile("a.txt", 1), b = MakeFile("b.txt", 2);
        Drop(form, a, b);
        Assert.Equal(2, List(form).Items.Count);

        // A drop that includes a zip switches to viewing it, even with a plain file in the same
        // drop.
        Drop(form, MakeFile("c.txt", 3), zip);
        Assert.Equal("  Viewing: sample.zip  |  3 entries", Status(form).Text);
    });

    // ---------------- rules ----------------

    [Fact]
    public void QueueShowsTruncatedSizesListsAPathOnceAndClears() => Ui(() =>
    {
        string huge = Path.Combine(dir, "huge.bin");
        // SetLength makes a 1.5 GiB file without writing its data.
        using (FileStream s = File.Create(huge)) s.SetLength(1610612736);
        string kb = MakeFile("kb.txt", 2047), mb = MakeFile("mb.txt", 1572864);
        MainForm form = Open("--compress", kb, mb, huge, kb);
        // Sizes are truncated, not rounded: 2047 bytes is 1.999 KB, shown as 1 KB; 1572864 bytes
        // is 1.5 MB, shown as 1 MB; the 1.5 GiB file shows as 1 GB. kb.txt, passed twice, is
        // listed once.
        Assert.Equal(new[] { "1 KB", "1 MB", "1 GB" }, List(form).Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
        Assert.StartsWith("  3 files", Status(form).Text);

        Click(form, "Clear All");
        Assert.Empty(List(form).Items.Cast<ListViewItem>());
        Assert.Equal("  Ready  |  Drag & Drop files  |  zipdesk.example", Status(form).Text);
    });

    // ---------------- helpers ----------------

    private static void Ui(Action body)
    {
        Exception failure = null;
        // WinForms controls must live on an STA thread; a background thread cannot keep the test
        // process alive if a window hangs.
        Thread thread = new Thread(() =>
        {
            // Disposing every open form in finally keeps windows from one test out of the next,
            // whether the body passed or failed.
            try { body(); } catch (Exception e) { failure = e; }
            finally { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose(); }
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the window did not finish within a minute");
        // The failure is wrapped rather than rethrown so its original stack trace stays available
        // as the inner exception.
        if (failure != null) throw new Exception(failure.Message, failure);
    }

    private static MainForm Open(params string[] args)
    {
        MainForm form = new MainForm(args);
        form.Show();
        return form;
    }

    private static IEnumerable<T> All<T>(Control root) where T : Control =>
        root.Controls.Cast<Control>().SelectMany(c => All<T>(c).Prepend(c)).OfType<T>();

    private static void Click(Control form, string text) =>
        All<Button>(form).First(b => b.Visible && b.Text.Trim() == text).PerformClick();

    private static ListView List(Control form) => All<ListView>(form).Single();

    /// <summary>
    /// Only direct children of the form are searched, and exactly one label must be docked at the
    /// bottom.
    /// </summary>
    private static Label Status(Control form) => form.Controls.OfType<Label>().Single(l => l.Dock == DockStyle.Bottom);

    private static IEnumerable<string> Preview(Control form) =>
        All<Panel>(form).Single(p => p.Dock == DockStyle.Bottom).Controls.Cast<Label>().Select(l => l.Text);

    private static void Drop(Control form, params string[] paths)
    {
        DragEventArgs e = new DragEventArgs(new DataObject(DataFormats.FileDrop, paths), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
        // A real drag cannot be simulated, so the protected OnDragDrop is invoked on the list view
        // with a FileDrop payload, which raises its DragDrop event.
        typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(List(form), new object[] { e });
    }

    /// <summary>
    /// Answers each dialog that opens: the file and folder dialogs with the path set for them, or
    /// Cancel when none is set, and message boxes with OK after keeping their text.
    /// </summary>
    private class Dialogs
    {
        public string Open, Save, Folder;
        public readonly List<string> Messages = new List<string>();
        private readonly HashSet<Form> answered = new HashSet<Form>();

        public Dialogs()
        {
            // A WinForms timer ticks only while a message loop runs on this thread, which a modal
            // dialog's own loop provides.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Add returns false for a dialog already seen, so each dialog is answered once
                // although the timer fires every 100 ms. ToList takes a snapshot before posting.
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && answered.Add(f)).ToList())
                    dialog.BeginInvoke((Action)(() => Answer(dialog)));
            };
            timer.Start();
        }

        private void Answer(Form dialog)
        {
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            // Message boxes have no owner field value, so a null owner marks a message box whose
            // text is kept.
            object owner = dialog.GetType().GetField("owner", hidden)?.GetValue(dialog);
            string path = owner is SaveFileDialog ? Save : owner is OpenFileDialog ? Open : Folder;
            string button = "OK";
            if (owner == null) Messages.Add((string)dialog.GetType().GetField("msgbox_text", hidden).GetValue(dialog));
            else if (path == null) button = "Cancel";
            else if (owner is FolderBrowserDialog folder) folder.SelectedPath = path;
            else
            {
                // File dialogs take the path typed into their editable combo box, then the Save or
                // Open button.
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                button = owner is SaveFileDialog ? "Save" : "Open";
            }
            dialog.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
        }
    }
}
