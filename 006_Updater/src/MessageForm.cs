/*
 * A maximized, topmost status window with no control box, whose one docked label shows whatever
 * text is assigned through Message.
 */
namespace Updater
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class MessageForm : Form
    {
        private IContainer components = null;
        private Label label1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(MessageForm));
            this.label1 = new Label();
            base.SuspendLayout();
            this.label1.Dock = DockStyle.Fill;
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x27e, 0x1c7);
            this.label1.Text = "label1";
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.AutoScroll = true;
            base.ClientSize = new Size(0x27e, 0x1c7);
            base.ControlBox = false;
            base.Controls.Add(this.label1);
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.Name = "MessageForm";
            this.Text = "Сообщение";
            base.TopMost = true;
            base.WindowState = FormWindowState.Maximized;
            base.ResumeLayout(false);
        }

        public MessageForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Write-only, and it replaces the label text; it works in an object initializer because
        /// the constructor has already built the label.
        /// </summary>
        public string Message
        {
            set
            {
                this.label1.Text = value;
            }
        }
    }
}
