/*
 * Derives a boolean "is this strike at the money" value from an output that yields the
 * at-the-money strike. State, Subscribe and Unsubscribe are forwarded unchanged to that inner
 * output.
 */
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Options.OptionWindow.Model.Contract;

namespace QUAREVIA.Options.OptionWindow.Model.OptionSupervisor
{
    internal sealed class IsAtTheMoneyStrikeOutput : IOptionValueOutput<bool>
    {
        private readonly IOptionValueOutput<int?> _atTheMoneyStrikeOutput;

        private readonly int _strike;

        public IsAtTheMoneyStrikeOutput(IOptionValueOutput<int?> atTheMoneyStrikeOutput, int strike)
        {
            _atTheMoneyStrikeOutput = atTheMoneyStrikeOutput;
            _strike = strike;
        }
        
        public ValueRequestState State
        {
            get { return _atTheMoneyStrikeOutput.State; }
        }

        public bool GetValue()
        {
            // The short-circuit means the inner value is read only when its state is Available. A
            // null strike compares unequal to _strike, so for a strike of 105 the result is true
            // only when the inner value is exactly 105.
            return State == ValueRequestState.Available &&
                   _atTheMoneyStrikeOutput.GetValue() == _strike;
        }

        public void Subscribe()
        {
            _atTheMoneyStrikeOutput.Subscribe();
        }

        public void Unsubscribe()
        {
            _atTheMoneyStrikeOutput.Unsubscribe();
        }
    }
}
