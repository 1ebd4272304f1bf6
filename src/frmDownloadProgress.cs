/*
 * Shows a modal progress bar while a file downloads asynchronously to disk, then closes itself and
 * records whether the transfer succeeded.
 */
using System;
using System.Net;
using System.Windows.Forms;

namespace BravaNia
{
    public partial class frmDownloadProgress : Form
    {
        public bool downloadComplete = false;

        public frmDownloadProgress()
        {
            InitializeComponent();
        }

        public void StartDownload(string url, string path)
        {
            WebClient wC = new WebClient();
            wC.DownloadProgressChanged += (s, e) => progressBar.Value = e.ProgressPercentage;
            wC.DownloadFileCompleted += (s, e) =>
            {
                // The flag is true only with no error and no cancellation. Close then ends the
                // caller's ShowDialog, after which the caller reads this flag.
                downloadComplete = e.Error == null && !e.Cancelled;
                Close();
            };
            wC.DownloadFileAsync(new Uri(url), path);
        }
    }
}
