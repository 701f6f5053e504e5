/*
 * Times push/pull sync runs. The stopwatch starts in the constructor, and IsPushPullRun compares
 * whole elapsed seconds with ReaderData.Unit's PushPullSyncFreqMinutes. When the check fires, the
 * watch restarts from zero.
 */
using System.Diagnostics;

namespace dradavo.Desktop.FingerScanner.BLL.General
{
    /// <summary>
    /// Reader syn frequency, for doing specific syc in period.
    /// </summary>
    public class ReaderSyncFrequency
    {
        private System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();

        public ReaderSyncFrequency()
        {
            Start();
        }

        public void StopTheWatch()
        {
            Stop();
        }
        public long ConvertMinutesToSeconds(int minutes)
        {
            // The product is computed in int before widening to long.
            return (minutes * 60);
        }

        public bool IsPushPullRun()
        {
            // A null Unit counts as 0 minutes, so the check passes after the first whole second.
            long seconds = ConvertMinutesToSeconds(ReaderData.Unit?.PushPullSyncFreqMinutes ?? 0);
            int totalSeconds = GetTotalSeconds();

            // The test is strictly greater: for 5 minutes (300 s) it first returns true at 301
            // elapsed seconds, then restarts the count.
            if (totalSeconds > seconds)
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }

        private void Start()
        {
            stopWatch.Start();
        }

        private void Stop()
        {
            stopWatch.Stop();
            stopWatch.Reset();
        }

        private int GetTotalSeconds()
        {
            // Truncates, so 1999 ms counts as 1 second.
            return (int)(stopWatch.ElapsedMilliseconds / 1000);
        }
    }
}
