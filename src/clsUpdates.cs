/*
 * Checks a web server in the background for firmware images for attached devices and for a newer
 * build of the desktop application, then holds the results for the UI. Each firmware check is
 * keyed by a device's VID, PID and serial number. While its thread downloads an XML index and then
 * the image, the record sits in checkInProgress. When the thread finishes, whatever the outcome,
 * the record moves to firmwares. Callers start a check with CheckForFirmwareUpdates and poll
 * GetAvailableUpdate until a record appears. The application check runs once per instance and sets
 * the flag that UpdateApplication reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using System.Threading;

using System.Windows.Forms;
using System.Diagnostics;

namespace BravaNia
{
    class clsUpdates
    {
        /// <summary>
        /// Filled by the application check thread. UpdateApplication reads its file URL, so it is
        /// only meaningful once applicationUpdateAvailable is true.
        /// </summary>
        public cAppVersion appUpdateIndexData = null;
        string appUpdateIndexFile = "AppVersion.xml";
        
        /// <summary>
        /// Finished firmware checks, including failed ones. This list's monitor also guards
        /// checkInProgress and updateChecks.
        /// </summary>
        List<cFirmwareData> firmwares = new List<cFirmwareData>();
        /// <summary>
        /// Devices whose check thread is still running. Together with firmwares, it stops a second
        /// thread from starting for the same device.
        /// </summary>
        List<cFirmwareData> checkInProgress = new List<cFirmwareData>();
        List<Thread> updateChecks = new List<Thread>();

        public string updateStatus = "";

        public bool updateIndexReceived = false, updateAvailable = false, updateDownloaded = false, 
            applicationUpdateAvailable = false, FileUpdate = false, UpdateCheckRequested = false;

        /// <summary>
        /// Once applicationUpdateCheckThread is set it is never cleared, so CheckForUpdates starts
        /// at most one application check per instance.
        /// </summary>
        Thread updateCheckThread = null, applicationUpdateCheckThread = null;

        /// <summary>
        /// Forgets all results so the next request for any device starts a fresh check. A thread
        /// still running keeps its own record and still adds it to firmwares when it finishes.
        /// </summary>
        public void ClearUpdates()
        {
            lock (firmwares)
            {
                firmwares.Clear();
                checkInProgress.Clear();
            }
        }

        /// <summary>
        /// Returns at once. The result shows up later in applicationUpdateAvailable and
        /// appUpdateIndexData.
        /// </summary>
        public void CheckForUpdates()
        {
            if (applicationUpdateCheckThread == null)
            {
                //check for updates on program start

                applicationUpdateCheckThread = new Thread(pCheckAppUpdates);
                applicationUpdateCheckThread.Start();
            }
        }

        ~clsUpdates()
        {
            if (updateCheckThread != null)
                updateCheckThread.Abort();
            if (applicationUpdateCheckThread != null)
                applicationUpdateCheckThread.Abort();
            foreach (Thread t in updateChecks)
                t.Abort();
            updateChecks.Clear();
        }

        public void CheckForFirmwareUpdates(clsDeviceStatus devStat)
        {
            // In file mode the user picks an image from disk instead of asking the server. The
            // record skips the duplicate checks below and goes straight into firmwares, so a
            // device can gain several records, and GetAvailableUpdate returns the first one added.
            if(FileUpdate)
            {
                cFirmwareData data = new cFirmwareData();
                data.devStat = devStat;
                data.updateContents = new cUpdateContents();
                OpenFileDialog o = new OpenFileDialog();
                DialogResult r = o.ShowDialog();
                if (r == DialogResult.Cancel) return;
                if(!data.updateContents.LoadFromStream(File.Open(o.FileName, FileMode.Open)))
                {
                    MessageBox.Show("Error while loading update!");
                    return;
                }

                data.info = new cUpdateData();
                data.info.version = data.updateContents.binaryVersion;

                data.updateIndexReceived = true;
                // The record counts as received without any network check, and OverrideVersion is
                // set on the caller's device status object.
                data.devStat.OverrideVersion = true;

                lock (firmwares)
                    firmwares.Add(data);
                return;
            }

            // Both lists are searched under one lock, so a device that has already been checked,
            // or is being checked, is ignored. A match needs PID, VID and serial number all equal.
            lock (firmwares)
            {
                foreach (cFirmwareData d in firmwares)
                    if (d.devStat.devicePID == devStat.devicePID && d.devStat.deviceVID == devStat.deviceVID && d.devStat.serialNumber == devStat.serialNumber)
                        return;

                foreach(cFirmwareData d in checkInProgress)
                    if (d.devStat.devicePID == devStat.devicePID && d.devStat.deviceVID == devStat.deviceVID && d.devStat.serialNumber == devStat.serialNumber)
                        return;

                {
                    cFirmwareData data = new cFirmwareData();
                    data.devStat = devStat;
                    // The record is registered as in progress before its thread starts and while
                    // the lock is still held, so a second call for the same device cannot slip
                    // past the checks above.
                    checkInProgress.Add(data);

                    Thread t = new Thread(pCheckUpdatesEx);
                    t.Start(data);
                    updateChecks.Add(t);
                }
            }
        }

        /// <summary>
        /// Runs on its own thread, one per device. Every exit path moves the record from
        /// checkInProgress to firmwares under the lock, so a polling caller always gets a record
        /// eventually. updateIndexReceived ends true only when the index parsed and named a file.
        /// </summary>
        void pCheckUpdatesEx(object data)
        {
            cFirmwareData rD = data as cFirmwareData;
            rD.updateContents = new cUpdateContents();

            Console.WriteLine("pCheckUpdates: Checking for updates...");
            rD.updateIndexReceived = false;
            
            // VID and PID are sent as four upper-case hex digits; for example, VID 0x4D8 becomes
            // "04D8".
            string request = "firmware?sn=" + rD.devStat.serialNumber
                + "&vid=" + rD.devStat.deviceVID.ToString("X").PadLeft(4, '0')
                + "&pid=" + rD.devStat.devicePID.ToString("X").PadLeft(4, '0')
                + "&mid=01";

            MemoryStream mS;

            try
            {
                Console.WriteLine("pCheckUpdates: Downloading update index file...");

                WebClient wC = new WebClient();
                mS = new MemoryStream(wC.DownloadData(Program.serverURL + "update/" + request));

                Console.WriteLine("pCheckUpdates: Download complete");
            }
            catch
            {
                Console.WriteLine("pCheckUpdates: Update check error #1");

                // The failed record is still published, so this device is not checked again until
                // ClearUpdates runs.
                rD.ErrorChecking = true;
                lock (firmwares)
                {
                    firmwares.Add(rD);
                    checkInProgress.Remove(rD);
                }
                return;
            }

            Console.WriteLine("pCheckUpdates: Deserializing the index file...");

            try
            {
                XmlSerializer s = new XmlSerializer(typeof(cUpdateData));
                StreamReader r = new StreamReader(mS);
                rD.info = (cUpdateData)s.Deserialize(r);
                r.Close();
            }
            catch
            {
                Console.WriteLine("pCheckUpdates: Deserializing error");

                rD.ErrorChecking = true;
                lock (firmwares)
                {
                    firmwares.Add(rD);
                    checkInProgress.Remove(rD);
                }
                return;
            }
            
            // A filename of "NA" is the server's answer for no firmware. The record is published
            // with updateIndexReceived left false and no error flag.
            if(rD.info.filename == "NA")
            {
                Console.WriteLine("pCheckUpdates: Update N/A");
                
                lock (firmwares)
                {
                    firmwares.Add(rD);
                    checkInProgress.Remove(rD);
                }
                return;
            }

            try
            {
                Console.WriteLine("pCheckUpdates: Downloading binary update file...");

                WebClient wC = new WebClient();
                // The index's filename is used as the full URL of the image.
                mS = new MemoryStream(wC.DownloadData(rD.info.filename));

                Console.WriteLine("pCheckUpdates: Binary download complete");

                Console.WriteLine("pCheckUpdates: reading the update file...");
                // The return value is not kept here; binaryAvailable tells callers whether the
                // image passed the header and checksum tests.
                rD.updateContents.LoadFromStream(mS);
            }
            catch(Exception ex)
            {
                Console.WriteLine("pCheckUpdates: Update check error #1 - " + ex.Message);
                // A failed image download still leaves the index usable, so the record carries on
                // below with binaryAvailable false.
                rD.updateContents.binaryAvailable = false;
            }



            // The index version must hold at least three bytes; for example, {1, 4, 2} gives
            // "v1.4.2".
            string ver = "v" + rD.info.version[0] + "." + rD.info.version[1] + "." + rD.info.version[2];
            Console.WriteLine("pCheckUpdates: Deserialization complete - latest firmware version: " + ver);
            rD.updateIndexReceived = true;

            lock (firmwares)
            {
                firmwares.Add(rD);
                checkInProgress.Remove(rD);
            }

            return;
        }

        /// <summary>
        /// Returns null while the device's check is still running or was never requested. Callers
        /// must read ErrorChecking, updateIndexReceived and updateContents.binaryAvailable to know
        /// what the record holds.
        /// </summary>
        public cFirmwareData GetAvailableUpdate(clsDeviceStatus devStat)
        {
            lock (firmwares)
            {
                foreach (cFirmwareData d in firmwares)
                {
                    if (devStat.devicePID == d.devStat.devicePID && devStat.deviceVID == d.devStat.deviceVID && devStat.serialNumber == d.devStat.serialNumber)
                        return d;
                }
            }
            return null;
        }        


        /// <summary>
        /// Downloads the index to the temp folder, parses it and deletes the file.
        /// applicationUpdateAvailable becomes true only when the server names a real file and a
        /// version strictly newer than the running assembly.
        /// </summary>
        void pCheckAppUpdates()
        {
            Console.WriteLine("pCheckAppUpdates: Checking for application updates...");

            string p = Path.GetTempPath() + "\\";

            applicationUpdateAvailable = false;

            try
            {
                // A leftover index from an earlier run is removed first, so the parse below reads
                // only this download.
                if (File.Exists(p + appUpdateIndexFile))
                    File.Delete(p + appUpdateIndexFile);

                Console.WriteLine("pCheckAppUpdates: Downloading application update index file...");

                WebClient wC = new WebClient();
                wC.DownloadFile(Program.serverURL + "update/application?sn=" + BravaNia.Properties.Settings.Default.RegisteredProductSerial + "&aid=X104", p + appUpdateIndexFile);

                Console.WriteLine("pCheckAppUpdates: Download complete");
            }
            catch
            {
                Console.WriteLine("pCheckAppUpdates: Download error");
                return;
            }

            if (File.Exists(p + appUpdateIndexFile))
            {
                Console.WriteLine("pCheckAppUpdates: Deserializing the index file...");

                try
                {
                    XmlSerializer s = new XmlSerializer(typeof(cAppVersion));
                    using (StreamReader r = new StreamReader(p + appUpdateIndexFile))
                        appUpdateIndexData = (cAppVersion)s.Deserialize(r);

                    if(File.Exists(p + appUpdateIndexFile))
                        File.Delete(p + appUpdateIndexFile);
                }
                catch
                {
                    if(File.Exists(p + appUpdateIndexFile))
                        File.Delete(p + appUpdateIndexFile);

                    Console.WriteLine("pCheckAppUpdates: Deserializing error");
                    return;
                }

                // "NA" means the server has no build to offer. appUpdateIndexData stays set, but
                // the flag stays false.
                if (appUpdateIndexData.file == "NA")
                {
                    Console.WriteLine("pCheckAppUpdates: Server response N/A");
                    return;
                }

                try {
                    Console.WriteLine("pCheckAppUpdates: Deserialization complete - latest version: " + appUpdateIndexData.version);

                    string verInstalled = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    string verAvailable = appUpdateIndexData.version;

                    string[] pc1 = verAvailable.Split('.');
                    string[] pc2 = verInstalled.Split('.');

                    // Both versions must have exactly four dot-separated parts, as assembly
                    // versions do; any other shape leaves the flag false.
                    if(pc1.Length != 4 || pc2.Length != 4)
                    {
                        Console.WriteLine("pCheckAppUpdates: Version error");
                        return;
                    }

                    bool gt = false;
                    for (int i = 0; i < 4; i++)
                    {
                        if (int.Parse(pc1[i]) > int.Parse(pc2[i]))
                            gt = true;
                        else if (int.Parse(pc1[i]) != int.Parse(pc2[i]))
                            break;
                    }

                    if (gt) applicationUpdateAvailable = true;
                }
                catch
                {
                    // Reached when a version part is not numeric and int.Parse throws.
                    applicationUpdateAvailable = false;
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Always returns false. After a completed download it starts the downloaded file and calls
        /// Application.Exit, whether or not the start succeeded.
        /// </summary>
        public bool UpdateApplication(IWin32Window owner)
        {
            if (!applicationUpdateAvailable)
            {
                MessageBox.Show("You already have the latest version", "Application update", MessageBoxButtons.OK,  MessageBoxIcon.Information);
                return false;
            }

            DialogResult r = MessageBox.Show("The update will be automatically downloaded and installed. Do you want to continue?", "Automatic update", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (r == DialogResult.Yes)
            {
                frmDownloadProgress dP = new frmDownloadProgress();
                
                string p = Path.GetTempPath() + "\\";

                // The local name is the last '/' segment of the index's file URL; for example,
                // "a/b/setup.exe" gives "setup.exe", saved in the temp folder.
                string[] splited = appUpdateIndexData.file.Split('/');             
                
                Console.WriteLine("JANE DEBUG:  " + splited[splited.Length - 1]);
                dP.StartDownload(appUpdateIndexData.file, p + splited[splited.Length - 1]);

                // ShowDialog blocks until the progress form closes, so downloadComplete is read
                // only after the download has ended.
                dP.ShowDialog(owner);

                if (dP.downloadComplete)
                {
                    Process p2 = new Process();
                    p2.StartInfo.FileName = p + splited[splited.Length - 1];
                    try
                    {
                        p2.Start();
                        Application.Exit();
                    }
                    catch
                    {
                        Application.Exit();
                    }
                }
                else
                {
                    MessageBox.Show("An error occured while trying to download the update. Please check your internet connection and firewall status.");
                }
            }

            return false;
        }
    }

    /// <summary>
    /// One check result for one device, written by the check thread and then read by callers of
    /// GetAvailableUpdate.
    /// </summary>
    public class cFirmwareData
    {
        public cUpdateContents updateContents;
        public uint len;
        public cUpdateData info;
        public clsDeviceStatus devStat;
        public bool ErrorChecking;
        public bool updateIndexReceived;
    }

    /// <summary>
    /// A parsed firmware image. The little-endian header is a 4-byte constant, three version bytes,
    /// 16-bit VID and PID, a 32-bit payload length and a one-byte checksum, 16 bytes in all,
    /// followed by the payload.
    /// </summary>
    public class cUpdateContents
    {
        public byte[] binary;
        public byte[] binaryVersion;
        public uint binaryLength;
        public short VID, PID;
        public bool binaryAvailable = false;

        public string GetVersion()
        {
            return "v" + binaryVersion[0] + "." + binaryVersion[1] + "." + binaryVersion[2];
        }

        /// <summary>
        /// Returns true and sets binaryAvailable only when the header constant matches and the
        /// checksum agrees. A short or unreadable stream lands in the catch and returns false.
        /// </summary>
        public bool LoadFromStream(Stream s)
        {
            try
            {
                BinaryReader r = new BinaryReader(s);

                uint magic_number = (uint)r.ReadInt32();
                binaryVersion = new byte[3];
                binaryVersion[0] = r.ReadByte();
                binaryVersion[1] = r.ReadByte();
                binaryVersion[2] = r.ReadByte();
                VID = r.ReadInt16();
                PID = r.ReadInt16();
                binaryLength = (uint)r.ReadInt32();
                byte binaryChecker = r.ReadByte();
                byte binaryCheckerComputed = 0;
                // ReadBytes returns fewer bytes when the stream ends early. The loop below then
                // indexes past the array and throws, so a truncated image ends in the catch.
                binary = r.ReadBytes((int)binaryLength);
                r.Close();

                // The checksum is the payload's byte sum kept to 8 bits, wrapping past 255; for
                // example, bytes 200 and 100 give 44.
                for (int i = 0; i < binaryLength; i++)
                    binaryCheckerComputed += binary[i];

                Console.WriteLine("pCheckUpdates: Loaded coded file, len = " + binaryLength);
                Console.WriteLine("pCheckUpdates: Checksum: " + binaryCheckerComputed + " (" + binaryChecker + ")");

                // A wrong header constant is reported to the user in a message box, while a
                // checksum mismatch only returns false.
                if (magic_number != 0xDEDC1007)
                {
                    MessageBox.Show("Update error: Wrong update ID", "Update error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    binaryAvailable = false;
                    return false;
                }

                if (binaryCheckerComputed != binaryChecker)
                {
                    binaryAvailable = false;
                    return false;
                }

                binaryAvailable = true;
                return true;
            }
            catch
            {
                s.Close();
                binaryAvailable = false;
            }
            return false;
        }
    }

    /// <summary>
    /// Firmware index for one device, read by XmlSerializer; a filename of "NA" means no image.
    /// </summary>
    public class cUpdateData
    {
        public byte[] version;
        public string comment;
        public string filename;
    }

    /// <summary>
    /// Application index. The version is a four-part dotted string, and file is a download URL or
    /// "NA".
    /// </summary>
    public class cAppVersion 
    {
        public string title;
        public string version;
        public string file;
    }
}
