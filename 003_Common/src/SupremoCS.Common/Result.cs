/*
 * Holds either a success value or an error. Results are built by implicit conversion from T or
 * TError and unpacked by deconstruction.
 */
namespace SupremoCS.Common
{
    public class Result<T, TError>
    {
        public bool Success { get; private set; }
        public T Value { get; private set; }
        public TError Error { get; private set; }

        /// <summary>
        /// Only these two conversions set Success. A bare new Result() has Success false and both
        /// fields at their defaults.
        /// </summary>
        public static implicit operator Result<T, TError>(T value) => new Result<T, TError>() { Value = value, Success = true };
        public static implicit operator Result<T, TError>(TError error) => new Result<T, TError>() { Error = error, Success = false };
        public static Result<T, TError> From(T value) => value; // to facilitate conversion
        public static Result<T, TError> From(TError error) => error; // to facilitate conversion
        /// <summary>
        /// Lets callers write var (ok, value, error) = result; the side that wasn't set holds its
        /// type's default.
        /// </summary>
        public void Deconstruct(out bool success, out T value, out TError error) 
        {
            success = Success;
            value = Value;
            error = Error;
        }
    }
}
