/*
 * Exception that carries a SyntaxConverterErrorMessage, so a converter error can be thrown instead
 * of returned.
 */
namespace EldeLio.Configuration.HelperClasses
{
    public class SyntaxConverterException : System.Exception
    {
        public SyntaxConverterException(SyntaxConverterErrorMessage message) =>
            ErrorMessage = message; 

        public SyntaxConverterErrorMessage ErrorMessage { get; private set; }
    }
}
