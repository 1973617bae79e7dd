/*
 * Shows and edits the settings of one turnstile controller reached at strDestinationAddress. The
 * creator must set TurnstileController, T1000Properties and strDestinationAddress before the form
 * loads, because Load and every handler read them. UpdateProperties copies the shared
 * T1000Properties object into the controls, and btnSetProperties_Click writes the control values
 * back into that same object, sends it and then requests the settings again. The passage buttons
 * send open commands and switch the pictogram to an arrow. ProcessEvent logs incoming events for
 * this address and puts the pictogram back to the cross after a pass or a timeout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TurnStileAPI;
using SmartValidatorServer.Properties;

namespace IPChange
{
    public partial class frmProperties : Form
    {
        public T1000 TurnstileController;
        /// <summary>
        /// Shared settings object: UpdateProperties reads it, and btnSetProperties_Click overwrites
        /// its fields in place before sending it.
        /// </summary>
        public T1000Properties T1000Properties;
        /// <summary>
        /// Used as the target of every command and as the filter in ProcessEvent; with the empty
        /// default, only events whose IPAddress is also empty get through.
        /// </summary>
        public string strDestinationAddress = "";

        public frmProperties()
        {
            InitializeComponent();
        }

        private void frmProperties_Load(object sender, EventArgs e)
        {
            // Runs before UpdateProperties, so a null T1000Properties fails here first.
            this.Text = "IP Address: " + strDestinationAddress + " | Firmware Version: " + T1000Properties.FirmwareVersion;
            UpdateProperties();
        }

        public void UpdateProperties()
        {
            // The combo index is the numeric PassMode value minus one, so a value of 1 selects
            // index 0, "Always Closed". Setting SelectedIndex also fires the SelectedIndexChanged
            // handlers, which update the rotation images. A value outside 1..3 gives an index the
            // list does not have, and the assignment throws.
            cmbLeftPassMode.SelectedIndex = Convert.ToInt32(T1000Properties.LeftPassMode) - 1;
            cmbRightPassMode.SelectedIndex = Convert.ToInt32(T1000Properties.RightPassMode) - 1;

            chkLeftCounterActive.Checked = T1000Properties.LeftCounterActive;
            chkRightCounterActive.Checked = T1000Properties.RightCounterActive;

            edtLeftCounterValue.Text = T1000Properties.LeftProgramableCounter;
            edtRightCounterValue.Text = T1000Properties.RightProgramableCounter;

            edtLeftStaticCounterValue.Text = T1000Properties.StaticCounterLeft;
            edtRightStaticCounterValue.Text = T1000Properties.StaticCounterRight;

            chkLeftPassMessageActive.Checked = T1000Properties.LeftPassMessageActive;
            chkRightPassMessageActive.Checked = T1000Properties.RightPassMessageActive;

            // NumericUpDown.Value throws if the value falls outside Minimum..Maximum, which is 1
            // to the default of 100 for these fields.
            edtPassTimeout.Value = T1000Properties.PassTimeout;
            edtAlarmTimeout.Value = T1000Properties.AlarmTimeout;
            edtBlockTime.Value = T1000Properties.BlockTime;
            edtWelcomeText1.Text = T1000Properties.LCDLine1;
            edtWelcomeText2.Text = T1000Properties.LCDLine2;

            // The passage controls follow the stored mode, not the combo. Choosing "Controlled" in
            // the list leaves them disabled until the new mode is sent and this method runs again.
            btnOpenLeft.Enabled = (T1000Properties.LeftPassMode == PassMode.Controlled);
            edtLeftNumberPasses.Enabled = (T1000Properties.LeftPassMode == PassMode.Controlled);
            edtLeftPassageLCDText.Enabled = (T1000Properties.LeftPassMode == PassMode.Controlled);

            btnOpenRight.Enabled = (T1000Properties.RightPassMode == PassMode.Controlled);
            edtRightNumberPasses.Enabled = (T1000Properties.RightPassMode == PassMode.Controlled);
            edtRightPassageLCDText.Enabled = (T1000Properties.RightPassMode == PassMode.Controlled);
        }

        private void btnOpenLeft_Click(object sender, EventArgs e)
        {
            string strMessage = edtLeftPassageLCDText.Text;
            // Non-empty text is made exactly 32 characters: "Hi" becomes "Hi" followed by 30
            // spaces, and longer text is cut at 32. Empty text is sent as an empty string,
            // unpadded.
            if (strMessage.Length > 0)
                strMessage = strMessage.PadRight(32, ' ').Substring(0, 32);
            TurnstileController.LeftPassage(strDestinationAddress, Convert.ToInt32(edtLeftNumberPasses.Value), strMessage);

            // The left arrow stays until ProcessEvent sees a pass or a timeout.
            this.pictureBoxPictogram.Image = Resources.pictograma_esq;
        }

        private void btnOpenRight_Click(object sender, EventArgs e)
        {
            string strMessage = edtRightPassageLCDText.Text;
            if (strMessage.Length > 0)
                strMessage = strMessage.PadRight(32, ' ').Substring(0, 32);
            TurnstileController.RightPassage(strDestinationAddress, Convert.ToInt32(edtRightNumberPasses.Value), strMessage);

            this.pictureBoxPictogram.Image = Resources.pictograma_dir;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnArmDown_Click(object sender, EventArgs e)
        {
            TurnstileController.ArmDown(strDestinationAddress);
        }

        private void btnArmUp_Click(object sender, EventArgs e)
        {
            TurnstileController.ArmUp(strDestinationAddress);
        }

        private void btnSetProperties_Click(object sender, EventArgs e)
        {
            // This reverses the mapping in UpdateProperties: index 2 becomes value 3, that value
            // is turned into its enum name, and the name is parsed back into a PassMode.
            T1000Properties.LeftPassMode = (PassMode)Enum.Parse(typeof(PassMode), Enum.GetName(typeof(PassMode), cmbLeftPassMode.SelectedIndex + 1));
            T1000Properties.RightPassMode = (PassMode)Enum.Parse(typeof(PassMode), Enum.GetName(typeof(PassMode), cmbRightPassMode.SelectedIndex + 1));
            T1000Properties.LeftCounterActive = chkLeftCounterActive.Checked;
            T1000Properties.RightCounterActive = chkRightCounterActive.Checked;
            T1000Properties.LeftPassMessageActive = chkLeftPassMessageActive.Checked;
            T1000Properties.RightPassMessageActive = chkRightPassMessageActive.Checked;
            T1000Properties.PassTimeout = Convert.ToInt32(edtPassTimeout.Value);
            T1000Properties.AlarmTimeout = Convert.ToInt32(edtAlarmTimeout.Value);
            // BlockTime keeps its one decimal place, while the two timeouts are sent as whole
            // numbers.
            T1000Properties.BlockTime = edtBlockTime.Value;
            T1000Properties.LCDLine1 = edtWelcomeText1.Text;
            T1000Properties.LCDLine2 = edtWelcomeText2.Text;

            // The settings are sent first and then requested again, so what comes back is the
            // device's stored state after the change.
            TurnstileController.SetProperties(strDestinationAddress, T1000Properties);
            TurnstileController.GetProperties(strDestinationAddress);
        }

        public void ProcessEvent(NuxIOAPI.NuxIO.ValueEnteredEventArgs e)
        {
            // Events from other controllers are dropped, so one form only ever logs its own
            // device.
            if (e.IPAddress != strDestinationAddress)
                return;
            // Event types without a case here are ignored silently.
            switch (e.Type)
            {
                case 8:
                    listBox.Items.Add("Serial 1:" + e.Value);
                    break;
                case 9:
                    listBox.Items.Add("Serial 2:" + e.Value);
                    break;
                case 10:
                    listBox.Items.Add("Pass timed out");
                    this.pictureBoxPictogram.Image = Resources.pictograma_cruz;
                    break;
                case 12:
                    listBox.Items.Add("Left pass");
                    this.pictureBoxPictogram.Image = Resources.pictograma_cruz;
                    // After a pass, the properties are requested again.
                    TurnstileController.GetProperties(strDestinationAddress);
                    break;
                case 13:
                    listBox.Items.Add("Right pass");
                    this.pictureBoxPictogram.Image = Resources.pictograma_cruz;
                    TurnstileController.GetProperties(strDestinationAddress);
                    break;
                case 14:
                    listBox.Items.Add("OK");
                    break;
                case 15:
                    listBox.Items.Add("NOK");
                    break;
                case 16:
                    listBox.Items.Add("Password changed successfully");
                    break;
            }
        }

        private void cmbLeftPassage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // "Always Open" and "Controlled" use the same allowed image; only "Always Closed"
            // shows the forbidden one. An index of -1 leaves the image as it is.
            switch (cmbLeftPassMode.SelectedIndex)
            {
                case 0: // Always Closed
                    this.pictureBoxLeft.Image = Resources.sem_proibido_esq_100;
                    break;
                case 1: // Always Open
                    this.pictureBoxLeft.Image = Resources.sem_permitido_esq_100;
                    break;
                case 2: // Controlled
                    this.pictureBoxLeft.Image = Resources.sem_permitido_esq_100;
                    break;
            }
        }

        private void cmbRightPassage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same mapping as the left side, using the right-facing images.
            switch (cmbRightPassMode.SelectedIndex)
            {
                case 0: // Always Closed
                    this.pictureBoxRight.Image = Resources.sem_proibido_dir_100;
                    break;
                case 1: // Always Open
                    this.pictureBoxRight.Image = Resources.sem_permitido_dir_100;
                    break;
                case 2: // Controlled
                    this.pictureBoxRight.Image = Resources.sem_permitido_dir_100;
                    break;
            }
        }

        private void btnChangePassword_Click(object sender, EventArgs e)
        {
        }

        private void btnAdvancedProperties_Click(object sender, EventArgs e)
        {
        }
    }
}
