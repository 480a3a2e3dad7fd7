using System.Diagnostics;

namespace Vectrix3D.VxLib.Util
{
    /// <summary>
    /// Adds up the time between each start and stop.
    /// </summary>
    public class StopWatch
    {
        private Stopwatch watch = new Stopwatch();

        /// <summary>
        /// Only reset clears the total; stop then start keeps adding to it.
        /// </summary>
        public void reset() { watch.Reset(); }
        public void start() { watch.Start(); }
        public void stop() { watch.Stop(); }
        /// <summary>The time added up, in seconds.</summary>
        public double result() { return watch.Elapsed.TotalSeconds; }
    }
}
