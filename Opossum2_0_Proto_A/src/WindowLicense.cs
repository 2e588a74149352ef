/*
 * Shows a fixed dialog that asks for an e-mail address and a license key and checks the pair with
 * KeyEncryption.CheckKey. On success it stores both in the application's user settings, opens the
 * given component's optimization window and closes itself. A failed check keeps the dialog open
 * and writes a message into the key box, while Cancel just closes it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Opossum2_0_Proto_A
{
    public class WindowLicense : Form
    {
        #region Constructors

        public WindowLicense(OptComponent component)
        {
            InitializeComponent();
            _opossumComponent = component;
        }

        #endregion

     
        #region Methods

        private void button_save_Click(object sender, EventArgs e)
        {
            var email = textBox_email.Text;
            var key = textBox_key.Text;

            // Empty or whitespace-only fields end the handler silently, with no key check and no
            // message.
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(key)) return;

            // A failed check replaces the typed key with the error text, so the user must retype
            // it.
            if (KeyEncryption.CheckKey(textBox_email.Text, textBox_key.Text))
            {
                try
                {
                    Properties.Settings.Default.user_email = email;
                    Properties.Settings.Default.user_key = key;
                    Properties.Settings.Default.Save();
                }
                catch
                {
                    // A settings write failure is only reported: the optimization window is still
                    // opened and the dialog closed.
                    ErrorMessage.ShowError("Failed to write license file. Try running Rhino as administrator, check the permissions of Opossum's System folder or contact opossum@licensing.example.", true);
                }
                _opossumComponent.ShowOptimizationWindow();
                Close();
            }
            else textBox_key.Text = @"Key incorrect";
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion


        #region Private Fields

        private readonly OptComponent _opossumComponent;
        private TextBox textBox_email;
        private TextBox textBox_key;
        private Label label_email;
        private Label label_key;
        private Button button_cancel;
        private Button button_save;

        private Label label_text;
        private LinkLabel linkLabel1;

        /// <summary>
        /// Stays null unless designer components are added; Dispose checks for this.
        /// </summary>
        private IContainer components = null;
        #endregion


        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if(disposing && null != components)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Private Methods

        /// <summary>
        /// ControlBox is off, so the Save and Cancel buttons are the only ways the form closes
        /// itself.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox_email = new System.Windows.Forms.TextBox();
            this.textBox_key = new System.Windows.Forms.TextBox();
            this.label_email = new System.Windows.Forms.Label();
            this.label_key = new System.Windows.Forms.Label();
            this.button_cancel = new System.Windows.Forms.Button();
            this.button_save = new System.Windows.Forms.Button();
            this.label_text = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // textBox_email
            // 
            this.textBox_email.Location = new System.Drawing.Point(115, 77);
            this.textBox_email.Name = "textBox_email";
            this.textBox_email.Size = new System.Drawing.Size(190, 20);
            this.textBox_email.TabIndex = 0;
            // 
            // textBox_key
            // 
            this.textBox_key.Location = new System.Drawing.Point(116, 118);
            this.textBox_key.Name = "textBox_key";
            this.textBox_key.Size = new System.Drawing.Size(189, 20);
            this.textBox_key.TabIndex = 1;
            // 
            // label_email
            // 
            this.label_email.AutoSize = true;
            this.label_email.Location = new System.Drawing.Point(30, 80);
            this.label_email.Name = "label_email";
            this.label_email.Size = new System.Drawing.Size(75, 13);
            this.label_email.TabIndex = 2;
            this.label_email.Text = "E-mail address";
            // 
            // label_key
            // 
            this.label_key.AutoSize = true;
            this.label_key.Location = new System.Drawing.Point(30, 125);
            this.label_key.Name = "label_key";
            this.label_key.Size = new System.Drawing.Size(64, 13);
            this.label_key.TabIndex = 3;
            this.label_key.Text = "License key";
            // 
            // button_cancel
            // 
            this.button_cancel.Location = new System.Drawing.Point(115, 167);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(75, 23);
            this.button_cancel.TabIndex = 4;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // button_save
            // 
            this.button_save.Location = new System.Drawing.Point(230, 167);
            this.button_save.Name = "button_save";
            this.button_save.Size = new System.Drawing.Size(75, 23);
            this.button_save.TabIndex = 5;
            this.button_save.Text = "Save";
            this.button_save.UseVisualStyleBackColor = true;
            this.button_save.Click += new System.EventHandler(this.button_save_Click);
            // 
            // label_text
            // 
            this.label_text.AutoSize = true;
            this.label_text.Location = new System.Drawing.Point(30, 19);
            this.label_text.Name = "label_text";
            this.label_text.Size = new System.Drawing.Size(258, 13);
            this.label_text.TabIndex = 6;
            this.label_text.Text = "Opossum requires a license key. Get one by emailing:";
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(30, 33);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(115, 13);
            this.linkLabel1.TabIndex = 7;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "opossum@licensing.example";
            // 
            // LicenseWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(339, 210);
            this.ControlBox = false;
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.label_text);
            this.Controls.Add(this.button_save);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.label_key);
            this.Controls.Add(this.label_email);
            this.Controls.Add(this.textBox_key);
            this.Controls.Add(this.textBox_email);
            this.Name = "LicenseWindow";
            this.Text = "Opossum – License";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #endregion
    }
}
