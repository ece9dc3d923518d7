// Stand-in for DotSpatial.Controls' LayoutForm (the print layout): a window showing a picture of
// the map, with a button that prints it.
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DotSpatial.Controls
{
    public class LayoutForm : Form
    {
        private readonly PictureBox _picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
        private Bitmap _image;

        public LayoutForm()
        {
            var print = new Button { Text = "Print", Dock = DockStyle.Bottom };
            print.Click += (s, e) => Print();
            Controls.Add(_picture);
            Controls.Add(print);
            Size = new Size(800, 600);
        }

        /// <summary>
        /// The map to lay out.
        /// </summary>
        public Map MapControl { get; set; }

        protected override void OnLoad(System.EventArgs e)
        {
            if (MapControl != null && MapControl.Width > 0 && MapControl.Height > 0)
            {
                _image = new Bitmap(MapControl.Width, MapControl.Height);
                MapControl.DrawToBitmap(_image, new Rectangle(Point.Empty, _image.Size));
                _picture.Image = _image;
            }
            base.OnLoad(e);
        }

        private void Print()
        {
            if (_image == null) return;
            using (var document = new PrintDocument())
            using (var dialog = new PrintDialog { Document = document })
            {
                document.PrintPage += (s, e) =>
                {
                    Rectangle bounds = e.MarginBounds;
                    float scale = System.Math.Min((float)bounds.Width / _image.Width, (float)bounds.Height / _image.Height);
                    e.Graphics.DrawImage(_image, bounds.X, bounds.Y, _image.Width * scale, _image.Height * scale);
                };
                if (dialog.ShowDialog(this) == DialogResult.OK) document.Print();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _image?.Dispose();
            base.Dispose(disposing);
        }
    }
}
