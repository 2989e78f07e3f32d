/*
 * Shows a paged image viewer with zoom, for either six manual pages or one release-note image,
 * chosen by Mode when the form loads. Load fills the page list from resources, and ShowPage fits
 * the chosen page to Panel1 and resets scrolling. Panel clicks and the ⊖/⊕ labels go through
 * ApplyZoom, which scales by 1.1 while keeping the image point under the panel centre. zoom and
 * baseZoom are shared by painting, scroll sizing and the percentage label. While this form is
 * active, it recolours Button_Open on the owning Form1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Mob
{
    public partial class ManualForm : Form
    {
        public enum ManualMode
        {
            Manual,
            ReleaseNote
        }

        /// <summary>
        /// Read only in ManualForm_Load, so it must be set before the form is shown; its default is
        /// Manual.
        /// </summary>
        public ManualMode Mode;

        private List<Image> pages;
        private int currentPage;

        /// <summary>
        /// zoom is the current image-to-panel scale, and baseZoom is the fit scale from ShowPage;
        /// while they are equal, the image is drawn centred with scrolling off.
        /// </summary>
        private float zoom = 1f;
        private float baseZoom = 1f;

        private Form1 _form1;
        /// <summary>
        /// Null until the first ShowPage, and painting, zooming and scroll sizing all return early
        /// while it is null.
        /// </summary>
        private Image currentImage;

        public ManualForm(Form1 form1)
        {
            InitializeComponent();
            _form1 = form1;
        }

        private void ManualForm_Load(object sender, EventArgs e)
        {
            if (Mode == ManualMode.Manual)
            {
                this.Text = "Manual";
            }
            else if (Mode == ManualMode.ReleaseNote)
            {
                this.Text = "Release Note";
            }

            pages = new List<Image>();

            if (Mode == ManualMode.Manual)
            {
                pages.Add(Properties.Resources.Manual_1);
                pages.Add(Properties.Resources.Manual_2);
                pages.Add(Properties.Resources.Manual_3);
                pages.Add(Properties.Resources.Manual_4);
                pages.Add(Properties.Resources.Manual_5);
                pages.Add(Properties.Resources.Manual_6);
            }
            else if (Mode == ManualMode.ReleaseNote)
            {
                pages.Add(Properties.Resources.Release_note);
            }

            // Runs before the Paint handler is attached, which is fine because Invalidate only
            // queues the repaint.
            ShowPage(0);

            // Panel の Paint と MouseClick を登録
            Panel1.Paint += Panel1_Paint;
            Panel1.MouseClick += Panel1_MouseClick;

            // Panel の DoubleBuffered を true に変更
            typeof(Panel).GetProperty("DoubleBuffered",
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic)
                .SetValue(Panel1, true, null);

            // スクロールを有効に
            Panel1.AutoScroll = true;
        }

        /// <summary>
        /// An out-of-range index or an unloaded list is ignored. baseZoom is the smaller axis
        /// ratio, so the whole page fits: with a 615×843 panel and a 1000×2000 image, the ratios
        /// are 0.615 and 0.4215, so the scale is 0.4215 and the width is centred.
        /// </summary>
        private void ShowPage(int index)
        {
            if (pages == null || index < 0 || index >= pages.Count)
            {
                return;
            }

            currentImage = pages[index];
            Label_Page.Text = $"{index + 1} / {pages.Count}";
            currentPage = index;

            float zoomX = (float)Panel1.ClientSize.Width / currentImage.Width;
            float zoomY = (float)Panel1.ClientSize.Height / currentImage.Height;
            baseZoom = Math.Min(zoomX, zoomY);
            zoom = baseZoom;

            // Turning scrolling off at fit scale keeps Paint's centred drawing from being offset
            // by an old scroll position.
            Panel1.AutoScroll = false;

            UpdateScrollSize();

            // スクロール位置をリセット（左上）
            Panel1.AutoScrollPosition = new Point(0, 0);

            Panel1.Invalidate();
            UpdateZoomLabel();
        }

        private void Button_Prev_Click(object sender, EventArgs e)
        {
            // On the first page, Prev does nothing.
            if (currentPage > 0)
            {
                ShowPage(currentPage - 1);
            }
        }

        private void Button_Next_Click(object sender, EventArgs e)
        {
            // pages is created only in Load, so a click before Load would otherwise dereference
            // null.
            if (pages == null)
            {
                return;
            }

            if (currentPage < pages.Count - 1)
            {
                ShowPage(currentPage + 1);
            }
        }

        /// <summary>
        /// Draws the page scaled by zoom with bicubic filtering. AutoScrollPosition is zero or
        /// negative, so when zoomed, the image shifts left and up by the scrolled distance.
        /// </summary>
        private void Panel1_Paint(object sender, PaintEventArgs e)
        {
            if (currentImage == null)
            {
                return;
            }

            e.Graphics.InterpolationMode =
                System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            Point scrollPos = Panel1.AutoScrollPosition;

            int imgW = (int)(currentImage.Width * zoom);
            int imgH = (int)(currentImage.Height * zoom);

            int x, y;

            // ★ 初期表示（ズームなし）のときだけ中央配置
            if (Math.Abs(zoom - baseZoom) < 0.001f)
            {
                // Centring at fit scale, for example, a 615-wide panel and a 421-wide image give x
                // = 97. The tolerance keeps float noise from switching the layout.
                x = (Panel1.ClientSize.Width - imgW) / 2;
                y = (Panel1.ClientSize.Height - imgH) / 2;
            }
            else
            {
                // ★ ズーム中は従来通りスクロール位置を使う
                x = scrollPos.X;
                y = scrollPos.Y;
            }

            e.Graphics.DrawImage(currentImage, new Rectangle(x, y, imgW, imgH));
        }

        /// <summary>
        /// The zoom centre is always the panel centre, not the click point.
        /// </summary>
        private void Panel1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ApplyZoom(true);
            }
            else if (e.Button == MouseButtons.Right)
            {
                ApplyZoom(false);
            }
        }

        private void ApplyZoom(bool zoomIn)
        {
            if (currentImage == null)
                return;

            Point scrollPos = Panel1.AutoScrollPosition;

            float oldZoom = zoom;
            // Where Panel1_Paint draws the image: centred in the fitted view, otherwise at the
            // scroll position.
            if (Math.Abs(oldZoom - baseZoom) < 0.001f)
            {
                scrollPos = new Point((Panel1.ClientSize.Width - (int)(currentImage.Width * oldZoom)) / 2,
                    (Panel1.ClientSize.Height - (int)(currentImage.Height * oldZoom)) / 2);
            }
            // Image coordinate now under the panel centre. Subtracting the negative scroll
            // position adds the scrolled distance: with scroll (-100, 0) and zoom 0.5, a 600-wide
            // panel gives originX (300 + 100) / 0.5 = 800. A centred image's offset is subtracted.
            float originX = (Panel1.ClientSize.Width / 2f - scrollPos.X) / oldZoom;
            float originY = (Panel1.ClientSize.Height / 2f - scrollPos.Y) / oldZoom;

            // Each step multiplies or divides by 1.1, for example 0.5 to 0.55 and back.
            zoom = zoomIn ? zoom * 1.1f : zoom / 1.1f;

            // ★ 浮動小数点誤差の影響を受けないように、許容差を導入
            float zoomEpsilon = baseZoom * 0.02f;

            // ★ 初期ズーム付近なら、初期配置時と同じ状態に戻す
            if (zoom <= baseZoom + zoomEpsilon)
            {
                // Zooming out never goes below fit scale. With baseZoom 0.5 the tolerance is 0.01,
                // so a zoom-out from 0.5 to 0.4545 snaps back to 0.5 and the centred, unscrolled
                // layout.
                zoom = baseZoom;

                Panel1.SuspendLayout();
                Panel1.AutoScroll = false;
                UpdateScrollSize();
                Panel1.ResumeLayout();

                Panel1.Invalidate();
                UpdateZoomLabel();
                return;
            }


            // ★ ズーム中はスクロールを有効にする
            Panel1.SuspendLayout();
            // Scrolling is enabled and the scroll size updated before the position is set, so the
            // new offset falls inside the enlarged scroll range.
            Panel1.AutoScroll = true;

            // Puts the saved image point back under the panel centre: originX 800 at zoom 0.55 in
            // a 600-wide panel gives 440 − 300 = 140. Negative results are clamped to 0.
            int newScrollX = (int)(originX * zoom - Panel1.ClientSize.Width / 2);
            int newScrollY = (int)(originY * zoom - Panel1.ClientSize.Height / 2);

            UpdateScrollSize();
            Panel1.AutoScrollPosition = new Point(Math.Max(0, newScrollX), Math.Max(0, newScrollY));

            Panel1.ResumeLayout();

            Panel1.Invalidate();
            UpdateZoomLabel();
        }

        private void UpdateScrollSize()
        {
            if (currentImage == null)
            {
                return;
            }

            int imgW = (int)(currentImage.Width * zoom);
            int imgH = (int)(currentImage.Height * zoom);

            // Sets the scrollable area to the scaled image size, so the scroll bars reach its
            // edges.
            Panel1.AutoScrollMinSize = new Size(imgW, imgH);
        }

        private void UpdateZoomLabel()
        {
            // Shows the zoom relative to fit scale, not the raw scale; the value is truncated, not
            // rounded, so float error can show one percent less.
            Label_Zoom.Text = $"{(int)((zoom / baseZoom) * 100)}%";
        }

        private void Label_ZoomOut_Click(object sender, EventArgs e)
        {
            ApplyZoom(false);
        }

        private void Label_ZoomIn_Click(object sender, EventArgs e)
        {
            ApplyZoom(true);
        }

        /// <summary>
        /// Dereferences the constructor's form1, which therefore must not be null.
        /// </summary>
        private void ManualForm_Activated(object sender, EventArgs e)
        {
            // オーナー(Form1)のボタン色を変更
            _form1.Button_Open.BackColor = System.Drawing.Color.OrangeRed;
        }

        private void ManualForm_Deactivate(object sender, EventArgs e)
        {
            // オーナー(Form1)のボタン色を変更
            _form1.Button_Open.BackColor = System.Drawing.Color.Black;
        }
    }
}
