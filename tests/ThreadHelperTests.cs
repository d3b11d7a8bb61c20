/*
 * Checks ThreadHelper with two threads that share the name "work". Both must start as background
 * threads, and the one given an argument must receive 42. AbortThread with a list of names must
 * skip a name that has no thread, and stop and remove only the first thread of a name that does.
 */
using System.Threading;
using AssistGameHelper;
using Xunit;

namespace AssistGameHelper.Tests
{
    public class ThreadHelperTests
    {
        [Fact]
        public void ThreadsRunInTheBackgroundAndAbortStopsTheFirstOfAName()
        {
            ThreadHelper helper = new ThreadHelper();
            ManualResetEvent ran = new ManualResetEvent(false);
            ManualResetEvent ranWithArgument = new ManualResetEvent(false);
            object argument = null;
            // Each body signals and then sleeps forever, so it stays alive until it is aborted; as
            // a background thread it does not keep the test run open.
            helper.ThreadHelp(() => { ran.Set(); Thread.Sleep(Timeout.Infinite); }, "work");
            helper.ThreadHelp(o => { argument = o; ranWithArgument.Set(); Thread.Sleep(Timeout.Infinite); }, 42, "work");
            Assert.True(ran.WaitOne(5000) && ranWithArgument.WaitOne(5000));
            Assert.Equal(42, argument);
            Thread first = helper.list[0].Thread, second = helper.list[1].Thread;
            Assert.True(first.IsBackground && second.IsBackground);

            helper.AbortThread(new[] { "missing", "work" });
            // The first thread ends within five seconds, while the second thread is still running
            // and is the only entry left in the list.
            Assert.True(first.Join(5000));
            Assert.True(second.IsAlive);
            Assert.Same(second, Assert.Single(helper.list).Thread);
        }
    }
}
