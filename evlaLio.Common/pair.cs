/*
 * Holds one value for the left side and one for the right side, and lets callers read, write, test
 * and transform them by FittingSide. Writing to Both fills both slots, while a read needs a single
 * side. ParallelPair builds on the protected fields to run work on both sides at once.
 */
using System;
using System.Collections.Generic;

namespace evlaLio.Common
{
    public class Pair<T>
    {
        /// <summary>
        /// Callback taking a value together with the side it came from.
        /// </summary>
        public delegate TOutput FittingSideConverter<TInput, TOutput>(TInput input, FittingSide FittingSide);

        protected T left;
        protected T right;

        public Pair(T left, T right)
        {
            this.left = left;
            this.right = right;
        }

        public Pair()
        {
            left = default(T);
            right = default(T);
        }

        /// <summary>
        /// Both properties read through the indexer, so they follow the same side rules as
        /// GetValue.
        /// </summary>
        public T Left => this[FittingSide.Left];
        public T Right => this[FittingSide.Right];

        public T this[FittingSide side]
        {
            get { return GetValue(side); }
            set { SetValue(side, value); }
        }

        public T GetValue(FittingSide FittingSide)
        {
            if (FittingSide == FittingSide.Right)
            {
                return right;
            }
            if (FittingSide == FittingSide.Left)
            {
                return left;
            }
            // Both and None cannot be read as one value, so they throw.
            throw new ArgumentException("Invalid FittingSide");
        }

        /// <summary>
        /// Both writes the value to both slots; None leaves the pair unchanged.
        /// </summary>
        public void SetValue(FittingSide FittingSide, T value)
        {
            switch (FittingSide)
            {
                case FittingSide.Left:
                    left = value;
                    break;
                case FittingSide.Right:
                    right = value;
                    break;
                case FittingSide.Both:
                    right = value;
                    left = value;
                    break;
            }
        }

        public void SetValues(T left, T right)
        {
            this.left = left;
            this.right = right;
        }

        /// <summary>
        /// Null values are skipped; for value types both sides always run, left first.
        /// </summary>
        public virtual void ForEach(Action<T> action)
        {
            if (left != null)
            {
                action(left);
            }
            if (right != null)
            {
                action(right);
            }
        }

        public void ForEach(Action<T, FittingSide> action)
        {
            if (left != null)
            {
                action(left, FittingSide.Left);
            }
            if (right != null)
            {
                action(right, FittingSide.Right);
            }
        }

        /// <summary>
        /// Calls the converter for both sides, even when a value is null or default.
        /// </summary>
        public Pair<TOutput> Convert<TOutput>(FittingSideConverter<T, TOutput> converter)
        {
            return new Pair<TOutput>(converter(left, FittingSide.Left), converter(right, FittingSide.Right));
        }

        public Pair<TOutput> Convert<TOutput>(Converter<T, TOutput> converter)
        {
            return new Pair<TOutput>(converter(left), converter(right));
        }

        /// <summary>
        /// Short-circuits: when left fails, the predicate is not called for right.
        /// </summary>
        public bool Both(FittingSideConverter<T, bool> predicate)
        {
            return predicate(left, FittingSide.Left) && predicate(right, FittingSide.Right);
        }

        /// <summary>
        /// Short-circuits: when left passes, right is not tested.
        /// </summary>
        public bool Either(FittingSideConverter<T, bool> predicate)
        {
            return predicate(left, FittingSide.Left) || predicate(right, FittingSide.Right);
        }

        /// <summary>
        /// Tests both sides and maps the two results: both true gives Both, one true gives that
        /// side, and neither gives None.
        /// </summary>
        public FittingSide GetTrueFittingSide(FittingSideConverter<T, bool> predicate)
        {
            var leftTrue = predicate(left, FittingSide.Left);
            var rightTrue = predicate(right, FittingSide.Right);
            if (leftTrue && rightTrue)
            {
                return FittingSide.Both;
            }
            if (leftTrue)
            {
                return FittingSide.Left;
            }
            if (rightTrue)
            {
                return FittingSide.Right;
            }
            return FittingSide.None;
        }

        /// <summary>
        /// Reports which sides hold non-default values; for example, a Pair&lt;int&gt; holding 0
        /// and 5 gives Right.
        /// </summary>
        public FittingSide NonDefaultFittingSide
            => GetTrueFittingSide((t, FittingSide) => !Equals(t, default(T)));

        /// <summary>
        /// Returns a new pair that keeps only the requested side and sets the other to default; the
        /// original pair is not changed.
        /// </summary>
        public Pair<T> ViewFrom(FittingSide FittingSide)
        {
            switch (FittingSide)
            {
                case FittingSide.Left:
                    return new Pair<T>(left, default(T));
                case FittingSide.None:
                    return new Pair<T>(default(T), default(T));
                case FittingSide.Right:
                    return new Pair<T>(default(T), right);
                case FittingSide.Both:
                    return new Pair<T>(left, right);
                default:
                    throw new ArgumentException("Invlaid FittingSide");
            }
        }

        /// <summary>
        /// Yields right before left, matching SideExtensions.Enumerate, and skips null values.
        /// </summary>
        public IEnumerable<T> Enumerate()
        {
            if (GetValue(FittingSide.Right) != null)
            {
                yield return GetValue(FittingSide.Right);
            }
            if (GetValue(FittingSide.Left) != null)
            {
                yield return GetValue(FittingSide.Left);
            }
            yield break;
        }
    }
}
