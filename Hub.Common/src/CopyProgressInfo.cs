/*
 * Accumulates copied byte counts against a fixed total and reports whole-percent progress to an
 * optional IProgress sink, only when the percentage has risen since the last report.
 */
using System;

namespace Hub.Common
{
    public class CopyProgressInfo
    {
        private readonly IProgress<int> copyProgress;
        public long BytesCopied { get; private set; }
        public long TotalBytes { get; }
        private int lastPercentage = 0;

        public CopyProgressInfo(long totalBytes, IProgress<int> progress = null)
        {
            TotalBytes = totalBytes;
            copyProgress = progress;
        }

        public void AddBytes(long bytes)
        {
            BytesCopied += bytes;

            if (TotalBytes > 0 && copyProgress != null)
            {
                // 100L keeps the product in long, and integer division truncates: 150 of 400 bytes
                // gives 15000 / 400 = 37.
                var pct = Convert.ToInt32((100L * BytesCopied) / TotalBytes);
                if (pct > lastPercentage)
                {
                    copyProgress.Report(pct);
                    lastPercentage = pct;
                }
            }
        }
    }
}
