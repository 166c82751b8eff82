namespace Raldatro.Server.Caching
{
	/// <summary>
	/// Handles a Timer item timeout.  This allows a thread
	/// to be created to handler a timer timeout event and 
	/// then the Timer can be restarted.
	/// </summary>
	/// <param name="args">The args object set when Timeout was initialized.</param>
	internal delegate void TimeoutCallback(object args);
}
