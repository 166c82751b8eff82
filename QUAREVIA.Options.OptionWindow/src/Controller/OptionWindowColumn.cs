using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Domain;


namespace QUAREVIA.Options.OptionWindow.Controller
{
    /// <summary>
    /// Implementation of <see cref="IOptionWindowColumn"/>.
    /// </summary>
	internal sealed class OptionWindowColumn : IOptionWindowColumn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OptionWindowColumn"/> class.
        /// </summary>
        /// <param name="key">A column key.</param>
        /// <param name="bandKey">A key of the band which contains the column.</param>
        /// <param name="longCaption">A long caption.</param>
        /// <param name="shortCaption">A short caption.</param>
        /// <param name="isSortable">Indicates if the column can be re-ordered by a user.</param>
        public OptionWindowColumn(OptionEntityId key, string bandKey, string longCaption,
            string shortCaption, bool isSortable)
        {
            OptionEntityId = key;
            // Key is a string copy of the entity id taken once here; it is not refreshed if
            // captions or anything else change later.
            Key = key.ToString();
            // The band key is stored as given and is not checked against any band.
            BandKey = bandKey;
            LongCaption = longCaption;
            ShortCaption = shortCaption;
            // Despite its name, IsSortable states whether a user may re-order the column, as the
            // parameter documentation says.
            IsSortable = isSortable;
        }

        /// <summary>
        /// Gets the key of the column.
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// Gets the key of the band which contains the column.
        /// </summary>
        public string BandKey { get; private set; }

        /// <summary>
        /// Gets a long caption of the column. Long caption contains enough data for a user to identify the column (implied volatility, high precision, mid-price calcultations, etc.).
        /// </summary>
        public string LongCaption { get; private set; }

        /// <summary>
        /// Gets a short caption of the column. Short caption is limited to only a few characters so it is possible that it will be not enough for a user to identify the column.
        /// </summary>
        public string ShortCaption { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the column can be re-ordered by a user.
        /// </summary>
        public bool IsSortable { get; private set; }

        /// <summary>
        /// Gets a data-dependent key of the column.
        /// </summary>
        public OptionEntityId OptionEntityId { get; private set; }

        /// <summary>
        /// Sets both long and short caption of the column.
        /// </summary>
        /// <param name="longCaption">A new long caption of the column.</param>
        /// <param name="shortCaption">A new short caption of the column.</param>
        public void SetCaptions(string longCaption, string shortCaption)
        {
            LongCaption = longCaption;
            ShortCaption = shortCaption;
        }
    }
}
