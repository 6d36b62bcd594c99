namespace Common.Commands {

    /// <summary>
    /// A command that belongs to no element.
    /// </summary>
    public abstract class SimpleCommand : AbstractCommand {

        protected SimpleCommand()
            : base(null) {
        }

    }

}
