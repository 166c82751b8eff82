using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationBlocks.Updater;
using QUAREVIA.Application.PostApplicationExitActivationProcess;
using QUAREVIA.CustomerExperience.AgentService;
using QUAREVIA.CustomerExperience.Common;
using QUAREVIA.Framework.Core.ComponentsContract;
using Xunit;

namespace Quarevia.Tests
{
    /// <summary>
    /// Static events let the test see calls on the instance the agent builds from configuration.
    /// They stay set for the rest of the run.
    /// </summary>
    public class RecordingComponent : IStartableComponent
    {
        public static readonly ManualResetEvent Started = new ManualResetEvent(false);
        public static readonly ManualResetEvent Stopped = new ManualResetEvent(false);
        public void Start() => Started.Set();
        public void Stop() => Stopped.Set();
    }

    public class AgentTests
    {
        [Fact]
        public void PostExitProcessResumesPendingUpdatesOnlyAfterParentExits()
        {
            var updater = ApplicationUpdaterManager.GetUpdater("PostExitApp");
            var task = new UpdaterTask("PostExitApp");
            updater.AddPendingTask(task);
            // sh backgrounds a 2-second sleep, prints its pid and returns. That pid is passed as
            // the parent process to wait for.
            var launcher = Process.Start(new ProcessStartInfo("sh", "-c \"sleep 2 & echo $!\"") { UseShellExecute = false, RedirectStandardOutput = true });
            string parentId = launcher.StandardOutput.ReadLine();
            var main = Task.Run(() => typeof(PostApplicationExitActivationProcess).Assembly.EntryPoint
                .Invoke(null, new object[] { new[] { parentId, "PostExitApp" } }));
            // One second in, the parent is still alive, so the task must still be Downloaded. It
            // becomes Activated only after the parent exits.
            Thread.Sleep(1000);
            Assert.Equal(UpdaterTaskState.Downloaded, stateOf(task));
            Assert.True(main.Wait(10000));
            Assert.Equal(UpdaterTaskState.Activated, stateOf(task));
        }

        [Fact]
        public void PostExitProcessRunsAgainForTheSameApplicationAfterAnEarlierOneEnded()
        {
            // The second run for the same application must not be blocked by anything the first
            // one left behind.
            foreach (int run in new[] { 1, 2 })
            {
                var main = Task.Factory.StartNew(() => typeof(PostApplicationExitActivationProcess).Assembly.EntryPoint
                    .Invoke(null, new object[] { new[] { "-1", "PostExitAgainApp" } }), TaskCreationOptions.LongRunning);
                Assert.True(main.Wait(10000));
            }
        }

        private static UpdaterTaskState stateOf(UpdaterTask task)
            => ApplicationUpdaterManager.GetTasks().Single(t => t.TaskId == task.TaskId).State;

        [Fact]
        public void AgentMainStartsItsComponentsRefusesSecondInstanceAndStopsOnStopEvent()
        {
            // The written configuration lists only RecordingComponent.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ComponentConfiguration.xml"),
                $"<Components><Component type=\"{typeof(RecordingComponent).AssemblyQualifiedName}\" /></Components>");
            var main = typeof(AgentComponentManagerHost).Assembly.EntryPoint;
            // The agent is asked to stop through this named event.
            using (var stop = new EventWaitHandle(false, EventResetMode.AutoReset, AgentContext.GetAgentStopRequestedWaitHandleName()))
            {
                var first = Task.Run(() => main.Invoke(null, null));
                Assert.True(RecordingComponent.Started.WaitOne(10000));

                var second = Task.Run(() => main.Invoke(null, null));
                // The second instance must return within 10 seconds while the first keeps running.
                Assert.True(second.Wait(10000));
                Assert.False(first.IsCompleted);

                stop.Set();
                Assert.True(first.Wait(10000));
                // A zero timeout shows Stop had already been called when main returned.
                Assert.True(RecordingComponent.Stopped.WaitOne(0));
            }
        }
    }
}
