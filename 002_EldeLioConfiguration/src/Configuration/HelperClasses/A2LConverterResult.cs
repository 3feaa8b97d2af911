namespace EldeLio.Configuration.HelperClasses
{
    /// <summary>
    /// What a run of the A2L converter gave: the command, its exit code, the message and the converter's output.
    /// </summary>
    public class A2LConverterResult
    {
        public A2LConverterResult(A2LConverterCommand command, int exitCode, string message, string output)
        {
            Command = command;
            ExitCode = exitCode;
            Message = message;
            Output = output;
        }

        public A2LConverterCommand Command { get; }

        /// <summary>
        /// A2LConverterCom sets -1 when it rejects a request before the converter runs.
        /// </summary>
        public int ExitCode { get; }

        public string Message { get; }

        public string Output { get; }
    }
}
