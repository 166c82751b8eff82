namespace Raldatro.DrareTro.Base.Configuration
{
	/// <summary>
	/// Used to define types that read their configuration objects from a configurationManandementObject
    /// </summary>
	public interface IConfigurable
	{
		/// <summary>
		/// Used to define types that read their configuration objects from a configurationManandementObject
		/// </summary>
        /// <param name="configuration">Configuration object, object will be converted to required type and used in ReadConfiguration method.</param>
        void ReadConfiguration(object configuration);
	}
}
