namespace QUAREVIA.Framework.Core.ComponentsContract
{
	/// <summary>
	/// ComponentManager starts configured components that implement this in file order and stops
	/// them in reverse.
	/// </summary>
	public interface IStartableComponent
	{
		void Start();
		void Stop();
	}
}
