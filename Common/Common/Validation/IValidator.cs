/*
 * Declares a check that answers true or false for a value of T.
 */
namespace Common.Validation {

    public interface IValidator<T> {

        bool Validate(T value);

    }

}
