/*
 * Provides a Windows Forms dialog for choosing the network handler (XNA or Lidgren), the session
 * type (SystemLink or PlayerMatch), trial mode and Xbox button prompts. The read-only properties
 * turn the state of the radio buttons and check boxes into those choices, and callers read them
 * after Ok closes the form. The session radio buttons sit in their own panel, so each pair is
 * exclusive only within itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Net;

namespace Prilerel.Network
{
    public class NetworkSelector : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button _btnOk;
        private Label label1;
        private RadioButton _nhXNA;
        private RadioButton _nhLidgren;
        private Label label2;
        private RadioButton _stSimLink;
        private RadioButton _stPlayerMatch;
        private Panel panel1;
        private CheckBox _cbTrial;
        private CheckBox _cbXboxButtons;
        private Label label3;

        /// <summary>
        /// The available network handlers.
        /// </summary>
        public enum NetworkType { Lidgren, XNA }
        /// <summary>
        /// Default constructor.
        /// </summary>
        public NetworkSelector()
        {
            InitializeComponent();
            // Overrides the designer's SystemLink default; both session buttons share panel1, so
            // checking PlayerMatch clears SystemLink.
            _stPlayerMatch.Checked = true;
        }

        /// <summary>
        /// Gets the type of network handler supporting the game.
        /// </summary>
        public NetworkType Network
        {
            // Any state other than XNA being checked maps to Lidgren; XNA starts checked.
            get { return _nhXNA.Checked == true ? NetworkType.XNA : NetworkType.Lidgren; }
        }

        /// <summary>
        /// Gets the type of session supporting the game.
        /// </summary>
        public NetworkSessionType Session
        {
            // SystemLink only when that button is checked; otherwise PlayerMatch, which is the
            // constructor's default.
            get { return _stSimLink.Checked == true ? NetworkSessionType.SystemLink : NetworkSessionType.PlayerMatch; }
        }

        /// <summary>
        /// Gets whether or not game will be trial or not
        /// </summary>
        public bool IsTrialMode
        {
            get { return _cbTrial.Checked; }
        }

        /// <summary>
        /// Gets whether or not navagation menu will show X-box buttons or not
        /// </summary>
        public bool ShowXboxButtons
        {
            get { return _cbXboxButtons.Checked; }
        }

        /// <summary>
        /// Called when the form is loaded. Gives the focus to the Ok button.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Focusing Ok lets the keyboard accept the current choices at once.
            _btnOk.Focus();
        }

        /// <summary>
        /// Called when the Ok button is clicked. Closes the form.
        /// </summary>
        private void _btnOk_Click(object sender, EventArgs e)
        {
            // Callers read the choice properties after the form closes; nothing here validates the
            // selection.
            this.Close();
        }

        /// <summary>
        /// Releases the resources used by the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on an explicit dispose, not during
            // finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls; the handler radio buttons are added straight to the form
        /// and the session buttons to panel1, giving two separate exclusive groups.
        /// </summary>
        private void InitializeComponent()
        {
            this._btnOk = new Button();
            this.label1 = new Label();
            this._nhXNA = new RadioButton();
            this._nhLidgren = new RadioButton();
            this.label2 = new Label();
            this._stSimLink = new RadioButton();
            this._stPlayerMatch = new RadioButton();
            this.panel1 = new Panel();
            this._cbTrial = new CheckBox();
            this._cbXboxButtons = new CheckBox();
            this.label3 = new Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _btnOk
            // 
            this._btnOk.Cursor = Cursors.Hand;
            this._btnOk.Location = new Point(269, 161);
            this._btnOk.Margin = new Padding(4, 4, 4, 4);
            this._btnOk.Name = "_btnOk";
            this._btnOk.Size = new Size(100, 28);
            this._btnOk.TabIndex = 1;
            this._btnOk.Text = "Ok";
            this._btnOk.UseVisualStyleBackColor = true;
            this._btnOk.Click += new EventHandler(this._btnOk_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(17, 16);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(156, 17);
            this.label1.TabIndex = 2;
            this.label1.Text = "Select Network Handler";
            // 
            // _nhXNA
            // 
            this._nhXNA.AutoSize = true;
            this._nhXNA.Checked = true;
            this._nhXNA.Location = new Point(17, 37);
            this._nhXNA.Margin = new Padding(4, 4, 4, 4);
            this._nhXNA.Name = "_nhXNA";
            this._nhXNA.Size = new Size(57, 21);
            this._nhXNA.TabIndex = 3;
            this._nhXNA.TabStop = true;
            this._nhXNA.Text = "XNA";
            this._nhXNA.UseVisualStyleBackColor = true;
            // 
            // _nhLidgren
            // 
            this._nhLidgren.AutoSize = true;
            this._nhLidgren.Location = new Point(17, 66);
            this._nhLidgren.Margin = new Padding(4, 4, 4, 4);
            this._nhLidgren.Name = "_nhLidgren";
            this._nhLidgren.Size = new Size(77, 21);
            this._nhLidgren.TabIndex = 4;
            this._nhLidgren.Text = "Lidgren";
            this._nhLidgren.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(17, 107);
            this.label2.Margin = new Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(94, 17);
            this.label2.TabIndex = 5;
            this.label2.Text = "Session Type";
            // 
            // _stSimLink
            // 
            this._stSimLink.AutoSize = true;
            this._stSimLink.Checked = true;
            this._stSimLink.Location = new Point(4, 4);
            this._stSimLink.Margin = new Padding(4, 4, 4, 4);
            this._stSimLink.Name = "_stSimLink";
            this._stSimLink.Size = new Size(101, 21);
            this._stSimLink.TabIndex = 6;
            this._stSimLink.TabStop = true;
            this._stSimLink.Text = "SystemLink";
            this._stSimLink.UseVisualStyleBackColor = true;
            // 
            // _stPlayerMatch
            // 
            this._stPlayerMatch.AutoSize = true;
            this._stPlayerMatch.Location = new Point(4, 32);
            this._stPlayerMatch.Margin = new Padding(4, 4, 4, 4);
            this._stPlayerMatch.Name = "_stPlayerMatch";
            this._stPlayerMatch.Size = new Size(107, 21);
            this._stPlayerMatch.TabIndex = 7;
            this._stPlayerMatch.Text = "PlayerMatch";
            this._stPlayerMatch.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._stSimLink);
            this.panel1.Controls.Add(this._stPlayerMatch);
            this.panel1.Location = new Point(16, 127);
            this.panel1.Margin = new Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(143, 62);
            this.panel1.TabIndex = 8;
            // 
            // _cbTrial
            // 
            this._cbTrial.AutoSize = true;
            this._cbTrial.Location = new Point(247, 38);
            this._cbTrial.Name = "_cbTrial";
            this._cbTrial.Size = new Size(93, 21);
            this._cbTrial.TabIndex = 9;
            this._cbTrial.Text = "TrialMode";
            this._cbTrial.UseVisualStyleBackColor = true;
            // 
            // _cbXboxButtons
            // 
            this._cbXboxButtons.AutoSize = true;
            this._cbXboxButtons.Location = new Point(247, 67);
            this._cbXboxButtons.Name = "_cbXboxButtons";
            this._cbXboxButtons.Size = new Size(114, 21);
            this._cbXboxButtons.TabIndex = 10;
            this._cbXboxButtons.Text = "XBox Buttons";
            this._cbXboxButtons.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(247, 16);
            this.label3.Name = "label3";
            this.label3.Size = new Size(57, 17);
            this.label3.TabIndex = 11;
            this.label3.Text = "Options";
            // 
            // NetworkSelector
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(382, 209);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._cbXboxButtons);
            this.Controls.Add(this._cbTrial);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._nhLidgren);
            this.Controls.Add(this._nhXNA);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._btnOk);
            this.Margin = new Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NetworkSelector";
            this.Text = "NetworkSelector";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
