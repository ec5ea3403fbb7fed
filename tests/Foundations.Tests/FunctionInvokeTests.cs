using System;
using System.Threading;
using System.Threading.Tasks;
using Utilities.ThreadInvoke;
using Xunit;

namespace Foundations.Tests
{
    public class FunctionInvokeTests
    {
        [Fact]
        public void ThreadWorkThatThrowsReportsTheErrorThenFinalFalse()
        {
            string error = null;
            bool? final = null;
            int workThread = 0;
            using (var done = new ManualResetEventSlim())
            {
                FunctionInvoke.InvokeByThread(() =>
                {
                    workThread = Thread.CurrentThread.ManagedThreadId;
                    throw new InvalidOperationException("device gone");
                }, "Test", e => error = e, r => { final = r; done.Set(); });

                Assert.True(done.Wait(5000));
            }
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, workThread);
            Assert.Equal("device gone", error);
            Assert.False(final);
        }

        [Fact]
        public void ThreadWorkThatEndsCallsOnlyFinalTrue()
        {
            bool errorCalled = false;
            bool? final = null;
            using (var done = new ManualResetEventSlim())
            {
                FunctionInvoke.InvokeByThread(() => { }, r => { final = r; done.Set(); });
                Assert.True(done.Wait(5000));
            }
            using (var done = new ManualResetEventSlim())
            {
                FunctionInvoke.InvokeByThread(() => { }, "Test", e => errorCalled = true, r => done.Set());
                Assert.True(done.Wait(5000));
            }
            Assert.True(final);
            Assert.False(errorCalled);
        }

        [Fact]
        public void TaskWorkThatThrowsCallsTheErrorActionAndFinalFalse()
        {
            bool errorCalled = false;
            bool? final = null;
            Task task = FunctionInvoke.InvokeByTaskFactory(() => throw new InvalidOperationException(), 10, TaskCreationOptions.None, () => errorCalled = true, r => final = r);

            Assert.True(task.Wait(5000));
            Assert.True(errorCalled);
            Assert.False(final);
        }
    }
}
