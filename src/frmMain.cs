/*
 * Reads a device's serial, VID and PID from the form's controls and forwards each button and
 * checkbox action to one shared clsUpdates instance. A timer tick every 500 ms rebuilds the status
 * label from that instance's application and firmware results.
 */
using System;
using System.Windows.Forms;

namespace BravaNia
{
    public partial class frmMain : Form
    {
        clsUpdates updates;

        public frmMain()
        {
            InitializeComponent();
        }

        clsDeviceStatus GetDeviceStatus()
        {
            clsDeviceStatus devStat = new clsDeviceStatus();
            devStat.serialNumber = txtSerial.Text;
            // Both hexadecimal up-down controls stop at 65535 and start at zero, so these casts to
            // ushort stay in range.
            devStat.deviceVID = (ushort)numVID.Value;
            devStat.devicePID = (ushort)numPID.Value;
            return devStat;
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            // The updates field stays null until Load runs, and every other handler uses it, so it
            // must be created here before anything else.
            updates = new clsUpdates();
            updates.CheckForUpdates();
        }

        private void chkFileUpdate_CheckedChanged(object sender, EventArgs e)
        {
            updates.FileUpdate = chkFileUpdate.Checked;
        }

        private void btnCheckFirmware_Click(object sender, EventArgs e)
        {
            updates.CheckForFirmwareUpdates(GetDeviceStatus());
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            updates.ClearUpdates();
        }

        private void btnUpdateApplication_Click(object sender, EventArgs e)
        {
            updates.UpdateApplication(this);
        }

        private void tmrStatus_Tick(object sender, EventArgs e)
        {
            string s = updates.applicationUpdateAvailable ? "Application update available: " + updates.appUpdateIndexData.version : "No application update";

            // Each tick reads the controls again, so editing the serial, VID or PID changes which
            // firmware result is shown.
            cFirmwareData d = updates.GetAvailableUpdate(GetDeviceStatus());
            // Null means no result yet, and a filename of NA means nothing was found for this
            // device. Version bytes {1,2,3} print as v1.2.3.
            if (d == null)
                s += "\nFirmware: no result yet";
            else if (d.ErrorChecking)
                s += "\nFirmware: update check error";
            else if (d.info.filename == "NA")
                s += "\nFirmware: no update";
            else
                s += "\nFirmware: v" + string.Join(".", d.info.version) + ", binary "
                    + (d.updateContents.binaryAvailable ? "loaded (" + d.updateContents.binaryLength + " bytes)" : "not loaded");

            lblStatus.Text = s;
        }
    }
}
