namespace Raldatro.DrareTro.Base {
    /// <summary>
    /// Defines a pair of objects.
    /// </summary>
    /// <typeparam name="T">The type of the objects in the pair.
    /// The type is known at compile type</typeparam>
    public class Pair<T> {
        /// <summary>
        /// Both sides are unset until assigned, either through the constructor or the properties.
        /// </summary>
        private T _left;
        private T _right;

        /// <summary>
        /// Initializes a new instance of the <see cref="Pair{T}"/> class.
        /// </summary>
        public Pair() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pair{T}"/> class.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        public Pair(T left, T right) {
            Left = left;
            Right = right;
        }

        /// <summary>
        /// Gets or sets the left side of the pair.
        /// </summary>
        /// <value>The left value.</value>
        public T Left {
            get { return _left; }
            set { _left = value; }
        }

        /// <summary>
        /// Gets or sets the right side of the pair.
        /// </summary>
        /// <value>The right side of the pair.</value>
        public T Right {
            get { return _right; }
            set { _right = value; }
        }
    }
}
