/*
 * Wraps a context holder, caching its model name and turning its days-to-expiration sentinel into
 * a nullable value. The name is read at construction and again on each ContextChanged call.
 * Subscribe registers this instance as the holder's consumer, then refreshes the name.
 */
using QUAREVIA.Options.OptionWindow.OBVONIA.ApplicationWrapperContract;
using QUAREVIA.Options.OptionWindow.Controller.Contract;

namespace QUAREVIA.Options.OptionWindow.OBVONIA.ApplicationWrapper {
    internal sealed class OptionPricingContextHolderConsumerAx : IOptionPricingContextHolderConsumerAx, IOptionPricingContextHolder {
        /// <summary>
        /// This is int.MinValue widened to double; it converts exactly, so the equality test below
        /// can match it.
        /// </summary>
        private const double INVALID_DTE_VALUE = int.MinValue;

        private readonly IOptionPricingContextHolderAx _contextHolder;

        public OptionPricingContextHolderConsumerAx(IOptionPricingContextHolderAx contextHolder) {
            _contextHolder = contextHolder;
            applyContextChanges();
        }

        public void ContextChanged() {
            applyContextChanges();
        }

        public string ModelName { get; private set; }

        public double? GetDaysToExpiration() {
            double daysToExpiration = _contextHolder.GetDaysToExpiration();
            // A holder returning the sentinel yields null rather than a negative day count.
            if (daysToExpiration != INVALID_DTE_VALUE)
                return daysToExpiration;
            return null;
        }

        public void Subscribe() {
            _contextHolder.SetConsumer(this);
            applyContextChanges();
        }

        private void applyContextChanges() {
            ModelName = _contextHolder.ModelName;
        }
    }
}
