using System;
using System.IO;
using Common.Services;

namespace Common.Reporting {

    /// <summary>
    /// Error reports. The maker's report server can't be had, so when enabled a report is appended
    /// to a local log file instead.
    /// </summary>
    public class ReportService : IService {

        private ReportService() {
            LogPath = Path.Combine(Path.GetTempPath(), "ProgrammingStudio-reports.log");
        }

        public bool Enabled { get; set; }

        public string LogPath { get; set; }

        public void SendReport(string title, Exception e) {
            SendReport(title, e, null, null);
        }

        public void SendReport(string title, Exception e, string path, string sourceText) {
            if (!Enabled) {
                return;
            }
            lock (this) {
                File.AppendAllText(LogPath, DateTime.Now + " " + title + Environment.NewLine
                    + (path != null ? "File: " + path + Environment.NewLine : "")
                    + e + Environment.NewLine
                    + (sourceText != null ? sourceText + Environment.NewLine : "")
                    + Environment.NewLine);
            }
        }

        public void Destruct() {
        }

    }

}
