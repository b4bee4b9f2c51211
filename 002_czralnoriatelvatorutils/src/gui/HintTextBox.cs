/*
 * Shows placeholder text inside a text box whenever it holds no user text. The hint is stored as
 * the base control's own text, so the shadowing Text property hides it by reporting empty. Focus
 * handlers swap between the two states: gaining focus removes the hint, while losing focus or
 * getting a new parent puts it back. The real colour and password character are kept in fields and
 * applied only while real text shows, because the hint is drawn in HintColor and never masked.
 * Design mode skips all swapping.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace cz.ralnoria.telvator.utils.gui
{
    public class HintTextBox : TextBox
    {
        public string HintText { get; set; }
        public Color HintColor { get; set; }
        /// <summary>
        /// While the box reads empty the new colour is only remembered, and it takes effect on the
        /// next non-empty Text set or hint removal.
        /// </summary>
        public new Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                realColor = value;
                if (DesignMode)
                {
                    base.ForeColor = value;
                    return;
                }
                if (Text != "")
                {
                    base.ForeColor = value;
                }
            }
        }
        /// <summary>
        /// Deferred like ForeColor, so the hint is never drawn masked.
        /// </summary>
        public new char PasswordChar
        {
            get
            {
                return base.PasswordChar;
            }
            set
            {
                realPasswordChar = value;
                if (DesignMode)
                {
                    base.PasswordChar = value;
                    return;
                }
                if (Text != "")
                {
                    base.PasswordChar = value;
                }
            }
        }
        public new string Text
        {
            get
            {
                // Real text equal to HintText also reads as empty, because the two cannot be told
                // apart.
                if (base.Text == HintText)
                {
                    return "";
                }
                return base.Text;
            }
            set
            {
                // Setting empty text puts the hint back in its colour and unmasked, even while the
                // box has focus.
                if (value == "")
                {
                    base.Text = HintText;
                    base.ForeColor = HintColor;
                    base.PasswordChar = '\0';
                }
                else
                {
                    base.Text = value;
                    base.ForeColor = realColor;
                    base.PasswordChar = realPasswordChar;
                }
            }
        }

        /// <summary>
        /// The colour and mask the caller asked for, restored whenever real text is shown.
        /// </summary>
        Color realColor;
        char realPasswordChar;
        IContainer components;

        public HintTextBox()
        {
            InitializeComponent();
            realColor = ForeColor;
            ParentChanged += HintTextBox_ParentChanged;
            GotFocus += HintTextBox_GotFocus;
            LostFocus += HintTextBox_LostFocus;
        }
        void HintTextBox_LostFocus(object sender, EventArgs e)
        {
            if (DesignMode) return;
            if (Text == "")
            {
                ShowHint();
            }
        }
        /// <summary>
        /// Removing the hint on focus lets typing start in an empty box with the real colour and
        /// mask.
        /// </summary>
        void HintTextBox_GotFocus(object sender, EventArgs e)
        {
            if (DesignMode) return;
            if (Text == "")
            {
                HideHint();
            }
        }
        /// <summary>
        /// Shows the hint once the box is placed on a parent, before any focus change.
        /// </summary>
        void HintTextBox_ParentChanged(object sender, EventArgs e)
        {
            if (DesignMode) return;
            if (Text == "")
            {
                ShowHint();
            }
        }
        void ShowHint()
        {
            base.Text = HintText;
            base.ForeColor = HintColor;
            base.PasswordChar = '\0';
        }
        void HideHint()
        {
            base.Text = "";
            base.ForeColor = realColor;
            base.PasswordChar = realPasswordChar;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            components = new Container();
        }
    }
}
