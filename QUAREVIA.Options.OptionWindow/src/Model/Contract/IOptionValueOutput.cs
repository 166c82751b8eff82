using QUAREVIA.Market.Domain.Data;

namespace QUAREVIA.Options.OptionWindow.Model.Contract
{
    /// <summary>
    /// Interface for option value output.
    /// </summary>
    /// <typeparam name="TValue"> Type of value that output provides. </typeparam>
    internal interface IOptionValueOutput<out TValue>
    {
        /// <summary>
        /// Request state.
        /// </summary>
        ValueRequestState State
        {
            get;
        }

        /// <summary>
        /// Gets value.
        /// </summary>
        /// <returns> Value. </returns>
        TValue GetValue();

        /// <summary>
        /// Subscribes to value updates.
        /// </summary>
        void Subscribe();

        /// <summary>
        /// Unsubscribes from value updates.
        /// </summary>
        void Unsubscribe();
    }
}
