/*
 * Sets up a details-view list with fixed dark colours and whole-row selection. Once the native
 * window exists, it asks the uxtheme library for the dark Explorer theme so the column header
 * matches the rows.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CompressZipTool
{
    /// <summary>
    /// Dark-themed ListView with a dark header theme
    /// </summary>
    public class DarkListView : ListView
    {
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        private static extern int SetWindowTheme(IntPtr hWnd, string textSubAppName, string textSubIdList);

        public DarkListView()
        {
            DoubleBuffered = true;
            View = View.Details;
            FullRowSelect = true;
            GridLines = false;
            BorderStyle = BorderStyle.None;
            BackColor = Color.FromArgb(30, 41, 59);
            ForeColor = Color.FromArgb(203, 213, 225);
            Font = new Font("Segoe UI", 9.5f);
            HeaderStyle = ColumnHeaderStyle.Nonclickable;
            // Every selection change triggers a full repaint of the list.
            SelectedIndexChanged += (s, e) => { Invalidate(); };
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            // The theme call needs a valid window handle, so it runs only after the base class has
            // created one. Any exception from the call is swallowed.
            base.OnHandleCreated(e);
            // Apply dark header
            try { SetWindowTheme(Handle, "DarkMode_Explorer", null); } catch { }
        }
    }
}
