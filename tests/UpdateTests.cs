/*
 * Tests the firmware file parser, the application and firmware update checks, and the download
 * dialog against a local Python stub server that serves files from a temporary folder. Background
 * checks are awaited either by joining the private thread through reflection or by polling
 * GetAvailableUpdate. Stopping the server partway through a test turns the next request into a
 * connection failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using BravaNia;
using Xunit;

namespace UpdateClient.Tests
{
    // each test starts stubs/update_server.py on its own port over its own folder
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// A random name keeps folders apart, and Dispose deletes the folder recursively.
        /// </summary>
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Process server;

        public UpdateTests()
        {
            // Binding to port 0 lets the OS choose a free port. The listener is stopped straight
            // away so the stub can bind that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Directory.CreateDirectory(folder);
            string stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/update_server.py");
            server = Process.Start(new ProcessStartInfo("python3", "\"" + stub + "\" \"" + folder + "\" " + port) { UseShellExecute = false });
            // Overwrites the shared static URL, so update checks and download URLs built from it
            // reach this stub.
            Program.serverURL = "http://127.0.0.1:" + port + "/";
            // Retries up to 100 times, 100 ms apart (about ten seconds), until the stub accepts a
            // connection.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        void StopServer()
        {
            // Tests may already have stopped the server before Dispose calls this again, so an
            // exited process is not killed twice.
            if (!server.HasExited)
                server.Kill();
            server.WaitForExit();
        }

        public void Dispose()
        {
            StopServer();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Layout: a uint constant, three version bytes, VID, PID, the int length, a one-byte
        /// checksum, then the binary. BinaryWriter writes these little-endian.
        /// </summary>
        static byte[] FirmwareFile(ushort vid, ushort pid, params byte[] binary)
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(0xDEDC1007);
            w.Write(new byte[] { 1, 2, 3 });
            w.Write(vid);
            w.Write(pid);
            w.Write(binary.Length);
            // The checksum is the byte sum cut to 8 bits, so 9+8+7 gives 24.
            w.Write((byte)binary.Sum(b => b));
            w.Write(binary);
            return m.ToArray();
        }

        static clsDeviceStatus Device(string serial, ushort vid, ushort pid)
        {
            return new clsDeviceStatus { serialNumber = serial, deviceVID = vid, devicePID = pid };
        }

        /// <summary>
        /// Reads a private instance field by reflection, so renaming that field breaks these tests.
        /// </summary>
        static object Field(clsUpdates u, string name)
        {
            return typeof(clsUpdates).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(u);
        }

        static bool CheckApplication(clsUpdates u)
        {
            // Joining the private check thread ensures the result is final before it is read.
            u.CheckForUpdates();
            ((Thread)Field(u, "applicationUpdateCheckThread")).Join();
            return u.applicationUpdateAvailable;
        }

        static cFirmwareData CheckFirmware(clsUpdates u, clsDeviceStatus devStat)
        {
            u.CheckForFirmwareUpdates(devStat);
            // GetAvailableUpdate returns null until a result is stored, so this polls for up to
            // about ten seconds.
            for (int i = 0; i < 100 && u.GetAvailableUpdate(devStat) == null; i++)
                Thread.Sleep(100);
            return u.GetAvailableUpdate(devStat);
        }

        [Fact]
        public void FirmwareFileLoads()
        {
            byte[] file = FirmwareFile(0x1234, 0xF678, 9, 8, 7);
            cUpdateContents c = new cUpdateContents();
            Assert.True(c.LoadFromStream(new MemoryStream(file)));
            Assert.Equal("v1.2.3", c.GetVersion());
            Assert.Equal(0x1234, c.VID);
            // 0xF678 is above the short range, so PID reads back as the signed value -2440.
            Assert.Equal(unchecked((short)0xF678), c.PID);
            Assert.Equal(new byte[] { 9, 8, 7 }, c.binary);

            c = new cUpdateContents();
            // Dropping the final byte leaves the stream short of the binary, so the load fails and
            // reports no binary.
            Assert.False(c.LoadFromStream(new MemoryStream(file, 0, file.Length - 1)));
            Assert.False(c.binaryAvailable);

            // Flipping bit 0 turns the last byte 7 into 6, so the sum 23 no longer matches
            // checksum 24.
            file[file.Length - 1] ^= 1;
            c = new cUpdateContents();
            Assert.False(c.LoadFromStream(new MemoryStream(file)));
            Assert.False(c.binaryAvailable);
        }

        [Fact]
        public void ApplicationUpdateCheck()
        {
            string package = Path.Combine(folder, "X104-1.0.1.0.exe");
            File.WriteAllText(package, "new");
            clsUpdates u = new clsUpdates();
            Assert.True(CheckApplication(u));
            Assert.Equal("1.0.1.0", u.appUpdateIndexData.version);

            File.Move(package, Path.Combine(folder, "X104-0.9.0.0.exe"));
            u = new clsUpdates();
            Assert.False(CheckApplication(u));
            Assert.Equal("0.9.0.0", u.appUpdateIndexData.version);

            File.Delete(Path.Combine(folder, "X104-0.9.0.0.exe"));
            u = new clsUpdates();
            Assert.False(CheckApplication(u));
            // With no package in the folder, the index reports the file as NA.
            Assert.Equal("NA", u.appUpdateIndexData.file);

            StopServer();
            u = new clsUpdates();
            // With the server down, the check reports no update and leaves the index data null.
            Assert.False(CheckApplication(u));
            Assert.Null(u.appUpdateIndexData);
        }

        [Fact]
        public void FirmwareUpdateCheck()
        {
            File.WriteAllBytes(Path.Combine(folder, "fw.bin"), FirmwareFile(0x1234, 0x5678, 9, 8, 7));
            clsUpdates u = new clsUpdates();
            cFirmwareData d = CheckFirmware(u, Device("A", 0x1234, 0x5678));
            Assert.Equal(new byte[] { 1, 2, 3 }, d.info.version);
            Assert.True(d.updateContents.binaryAvailable);
            Assert.Equal(new byte[] { 9, 8, 7 }, d.updateContents.binary);
            // A VID that matches no file yields the filename NA, not an error.
            Assert.Equal("NA", CheckFirmware(u, Device("A", 0x4321, 0x5678)).info.filename);

            u.CheckForFirmwareUpdates(Device("A", 0x1234, 0x5678));
            // Repeating a check for a device that was already checked adds no thread, so only the
            // two distinct devices above started one.
            Assert.Equal(2, ((List<Thread>)Field(u, "updateChecks")).Count);

            u.ClearUpdates();
            // ClearUpdates drops stored results, and once the server stops, the next check is
            // flagged ErrorChecking.
            Assert.Null(u.GetAvailableUpdate(Device("A", 0x1234, 0x5678)));
            StopServer();
            Assert.True(CheckFirmware(u, Device("A", 0x1234, 0x5678)).ErrorChecking);
        }

        [Fact]
        public void DownloadProgress()
        {
            File.WriteAllText(Path.Combine(folder, "X104-1.0.1.0.exe"), "package");
            string path = Path.Combine(folder, "downloaded.exe");
            frmDownloadProgress dP = new frmDownloadProgress();
            dP.StartDownload(Program.serverURL + "files/X104-1.0.1.0.exe", path);
            // ShowDialog blocks until the completed handler calls Close.
            dP.ShowDialog();
            Assert.True(dP.downloadComplete);
            Assert.Equal("package", File.ReadAllText(path));

            StopServer();
            dP = new frmDownloadProgress();
            dP.StartDownload(Program.serverURL + "files/X104-1.0.1.0.exe", path + ".2");
            dP.ShowDialog();
            // Once the server is stopped the download fails, so downloadComplete stays false.
            Assert.False(dP.downloadComplete);
        }
    }
}
