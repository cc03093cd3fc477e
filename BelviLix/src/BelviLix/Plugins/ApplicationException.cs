namespace BelviLix.Plugins
{
    /// <summary>
    /// A failure meant for the user, such as no open document or a required selection that was cancelled.
    /// </summary>
    public class ApplicationException : System.Exception
    {
        public ApplicationException(string message) : base(message)
        {
        }
    }
}
