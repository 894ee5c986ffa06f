// Stand-in for the Mi.UI forms library (not served by any package registry): the UIForm base
// form, the UIStyle themes and Mi.Util.OS.Run, with only the members LandaTix uses, each done in
// the plainest WinForms way.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Mi.UI
{
    /// <summary>
    /// Colour themes; each gives the form's border colour, Custom keeps the one set.
    /// </summary>
    public enum UIStyle
    {
        Custom,
        Blue,
        Orange,
        Lawngreen,
        UIStyleRiber,
    }

    /// <summary>
    /// A form whose caption, border, shadow, corners and resizing are switched by properties.
    /// </summary>
    public class UIForm : Form
    {
        private bool showTitle = true;
        private bool showRect = true;
        private bool showShadow;
        private bool showRadius;
        private bool showDragStretch = true;
        private bool showFullScreen;
        private Color rectColor = Color.FromArgb(80, 160, 255);
        private UIStyle style = UIStyle.Blue;

        public UIForm()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            ApplyBorder();
        }

        /// <summary>With the caption off the form has no system frame: the page draws its own.</summary>
        public bool ShowTitle
        {
            get { return showTitle; }
            set { showTitle = value; ApplyBorder(); }
        }

        /// <summary>Whether the edges can be dragged to resize the form.</summary>
        public bool ShowDragStretch
        {
            get { return showDragStretch; }
            set { showDragStretch = value; ApplyBorder(); }
        }

        /// <summary>A one-pixel border in RectColor around the form.</summary>
        public bool ShowRect
        {
            get { return showRect; }
            set { showRect = value; Invalidate(); }
        }

        public Color RectColor
        {
            get { return rectColor; }
            set { rectColor = value; Invalidate(); }
        }

        /// <summary>A drop shadow under the form (taken when the window is created).</summary>
        public bool ShowShadow
        {
            get { return showShadow; }
            set { showShadow = value; if (IsHandleCreated) RecreateHandle(); }
        }

        /// <summary>Rounded corners.</summary>
        public bool ShowRadius
        {
            get { return showRadius; }
            set { showRadius = value; ApplyRegion(); }
        }

        /// <summary>Maximised over the whole screen, taskbar included.</summary>
        public bool ShowFullScreen
        {
            get { return showFullScreen; }
            set
            {
                showFullScreen = value;
                ApplyBorder();
                if (value) WindowState = FormWindowState.Maximized;
            }
        }

        public UIStyle Style
        {
            get { return style; }
            set
            {
                style = value;
                if (value == UIStyle.Blue) RectColor = Color.FromArgb(80, 160, 255);
                else if (value == UIStyle.Orange) RectColor = Color.FromArgb(220, 155, 40);
                else if (value == UIStyle.Lawngreen) RectColor = Color.FromArgb(124, 252, 0);
                else if (value == UIStyle.UIStyleRiber) RectColor = Color.FromArgb(0, 150, 136);
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (showShadow) cp.ClassStyle |= 0x20000; // CS_DROPSHADOW
                return cp;
            }
        }

        private void ApplyBorder()
        {
            if (showFullScreen || !showTitle)
                FormBorderStyle = FormBorderStyle.None;
            else
                FormBorderStyle = showDragStretch ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
        }

        private void ApplyRegion()
        {
            if (!showRadius || Width <= 0 || Height <= 0)
            {
                Region = null;
                return;
            }
            const int r = 10;
            GraphicsPath path = new GraphicsPath();
            path.AddArc(0, 0, r, r, 180, 90);
            path.AddArc(Width - r, 0, r, r, 270, 90);
            path.AddArc(Width - r, Height - r, r, r, 0, 90);
            path.AddArc(0, Height - r, r, r, 90, 90);
            path.CloseFigure();
            Region = new Region(path);
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            if (showRadius) ApplyRegion();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!showRect) return;
            using (Pen pen = new Pen(rectColor))
                e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }
    }
}

namespace Mi.Util
{
    /// <summary>Starts other programs.</summary>
    public static class OS
    {
        public static void Run(string file, string arguments)
        {
            System.Diagnostics.Process.Start(file, arguments);
        }
    }
}
