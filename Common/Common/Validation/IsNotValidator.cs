namespace Common.Validation {

    /// <summary>
    /// Accepts every value but the one given.
    /// </summary>
    public class IsNotValidator<T> : IValidator<T> {

        private readonly T value;

        public IsNotValidator(T value) {
            this.value = value;
        }

        public bool Validate(T value) {
            return !Equals(value, this.value);
        }

    }

}
