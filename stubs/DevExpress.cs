// Stand-in for the DevExpress WinForms controls (XtraEditors, XtraBars) that the plug-in uses:
// each is the plain Windows Forms control that does the same work.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress
{
    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseFont { get; set; }
    }

    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Font Font { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();

        internal void ApplyTo(Control control)
        {
            if (Options.UseBackColor)
                control.BackColor = BackColor;
            if (Options.UseFont)
                control.Font = Font;
        }
    }
}

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public class XtraUserControl : UserControl
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        protected override void OnCreateControl()
        {
            // Appearance is copied once, when the control is first created, so later Appearance
            // changes have no effect in this stub, unlike DevExpress, which applies them at once.
            Appearance.ApplyTo(this);
            base.OnCreateControl();
        }
    }

    public class SimpleButton : Button
    {
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }
    }

    public class TextEdit : TextBox
    {
        public event EventHandler EditValueChanged;

        public ISupportInitialize Properties { get; } = new TextEditProperties();

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, e);
        }

        private class TextEditProperties : ISupportInitialize
        {
            public void BeginInit()
            {
            }

            public void EndInit()
            {
            }
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// This stub keeps only two of the DevExpress border styles.
    /// </summary>
    public enum BorderStyles
    {
        Default,
        NoBorder
    }
}

namespace DevExpress.XtraBars
{
    public class PopupControlContainer : Panel, ISupportInitialize
    {
        public PopupControlContainer(IContainer container)
        {
            container.Add(this);
        }

        public new XtraEditors.Controls.BorderStyles BorderStyle
        {
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? XtraEditors.Controls.BorderStyles.NoBorder : XtraEditors.Controls.BorderStyles.Default; }
            set { base.BorderStyle = value == XtraEditors.Controls.BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }
    }
}
