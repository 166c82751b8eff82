using System;

namespace QUAREVIA.Options.OptionWindow.Controller
{
    /// <summary>
    /// Interface for the classes that allow subscription and unsubscription.
    /// </summary>
    internal interface ISubscribable
    {
        /// <summary>
        /// Subscribes.
        /// </summary>
        void Subscribe();

        /// <summary>
        /// Unsubscribes.
        /// </summary>
        void Unsubscribe();

        /// <summary>
        /// Whether is subscribed.
        /// </summary>
        Boolean IsSubscribed
        {
            // Reflects whether Subscribe has been called without a matching Unsubscribe.
            get;
        }
    }
}
