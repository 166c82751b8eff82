// Stand-in for the Updater Application Block's ApplicationUpdaterManager and UpdaterTask (Microsoft.ApplicationBlocks.Updater).
using System;
using System.IO;
using System.Linq;

namespace Microsoft.ApplicationBlocks.Updater
{
	public enum UpdaterTaskState
	{
		Downloaded,
		Activated
	}

	public sealed class UpdaterTask
	{
		public UpdaterTask(string applicationId)
			: this(applicationId, Guid.NewGuid(), UpdaterTaskState.Downloaded)
		{
		}

		internal UpdaterTask(string applicationId, Guid taskId, UpdaterTaskState state)
		{
			ApplicationId = applicationId;
			TaskId = taskId;
			State = state;
		}

		public string ApplicationId { get; }
		public Guid TaskId { get; }
		public UpdaterTaskState State { get; internal set; }

		internal string FilePath => Path.Combine(ApplicationUpdaterManager.TasksDirectory, ApplicationId + "." + TaskId + ".task");

		internal void Save()
		{
			Directory.CreateDirectory(ApplicationUpdaterManager.TasksDirectory);
			File.WriteAllText(FilePath, State.ToString());
		}
	}

	public sealed class ApplicationUpdaterManager
	{
		internal static readonly string TasksDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdaterTasks");
		private readonly string _applicationId;

		private ApplicationUpdaterManager(string applicationId)
		{
			_applicationId = applicationId;
		}

		public static ApplicationUpdaterManager GetUpdater(string applicationId)
		{
			return new ApplicationUpdaterManager(applicationId);
		}

		public static UpdaterTask[] GetTasks()
		{
			if (!Directory.Exists(TasksDirectory))
				return new UpdaterTask[0];
			return Directory.GetFiles(TasksDirectory, "*.task").Select(path =>
			{
				string name = Path.GetFileNameWithoutExtension(path);
				int separator = name.LastIndexOf('.');
				return new UpdaterTask(name.Substring(0, separator), Guid.Parse(name.Substring(separator + 1)),
					(UpdaterTaskState)Enum.Parse(typeof(UpdaterTaskState), File.ReadAllText(path)));
			}).ToArray();
		}

		public void AddPendingTask(UpdaterTask task)
		{
			task.Save();
		}

		public void ResumePendingUpdates()
		{
			foreach (var task in GetTasks().Where(t => t.ApplicationId == _applicationId && t.State == UpdaterTaskState.Downloaded))
			{
				task.State = UpdaterTaskState.Activated;
				task.Save();
			}
		}
	}
}
