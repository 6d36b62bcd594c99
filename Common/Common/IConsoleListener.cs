namespace Common {

    /// <summary>
    /// Receives what a program writes to its console.
    /// </summary>
    public interface IConsoleListener {

        void OnConsoleReset();

        void OnConsoleClear();

        void OnConsoleWrite(string text);

        void OnConsoleWriteLine();

    }

}
