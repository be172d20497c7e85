/*
 * Modal dialog that collects a completion percentage through a numeric spinner and hands it back
 * as a double. The caller sets PercentComplete before showing the form and reads it back after the
 * dialog closes. The OK and Cancel buttons set DialogResult and close the form, and Enter and
 * Escape reach the same buttons through AcceptButton and CancelButton. Layout and text come from
 * the form's resources, while the spinner step of 10 is set in code.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI
{
    /// <summary>
    /// Form for gathering task completion percentage.
    /// </summary>
    public class ChangeStepPercentCompleteForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numericUpDown_percentComplete;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button_okay;
        private System.Windows.Forms.Button button_cancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only when disposing is true, so a call from a
            // finalizer skips them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeStepPercentCompleteForm));
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDown_percentComplete = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.button_okay = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_percentComplete)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Name = "label1";
            // 
            // numericUpDown_percentComplete
            // 
            this.numericUpDown_percentComplete.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            resources.ApplyResources(this.numericUpDown_percentComplete, "numericUpDown_percentComplete");
            this.numericUpDown_percentComplete.Name = "numericUpDown_percentComplete";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Name = "label2";
            // 
            // button_okay
            // 
            resources.ApplyResources(this.button_okay, "button_okay");
            this.button_okay.Name = "button_okay";
            this.button_okay.UseVisualStyleBackColor = true;
            this.button_okay.Click += new System.EventHandler(this.button_okay_Click);
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // ChangeStepPercentCompleteForm
            // 
            this.AcceptButton = this.button_okay;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_cancel;
            this.ControlBox = false;
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_okay);
            this.Controls.Add(this.numericUpDown_percentComplete);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeStepPercentCompleteForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_percentComplete)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChangeStepPercentCompleteForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the current completion percentage.
        /// </summary>
        public double PercentComplete
        {
            // The spinner holds a decimal, so the getter converts it to a double and the setter
            // converts it back. Setting a value outside the spinner's Minimum and Maximum throws
            // ArgumentOutOfRangeException, and a NaN or infinite double fails the decimal cast.
            get { return (double)numericUpDown_percentComplete.Value; }
            set { numericUpDown_percentComplete.Value = (decimal)value; }
        }

        private void button_okay_Click(object sender, System.EventArgs e)
        {
            // Close runs after DialogResult is set, so a form opened with Show rather than
            // ShowDialog also goes away.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void button_cancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }
    }
}
