/*
 * Signals an unauthorized operation. Its message is trimmed and falls back to a shared default
 * when null or blank, and the virtual Status reports "Unauthorized".
 */
using System;

namespace WebMes_L8
{

    public class UnauthorizedException : Exception
    {
        private static string _default = FixMessage(null);

        /// <summary>
        /// For example, "  denied " becomes "denied", while null, "" or "   " yield the built-in
        /// text.
        /// </summary>
        private static string FixMessage(string message)
        {
            if (message != null)
            {
                message = message.Trim();
                if (!string.IsNullOrEmpty(message))
                    return message;
            }
            return "Operation is not authorized.";
        }

        /// <summary>
        /// Assigning null or whitespace restores the built-in text, so the default is never blank.
        /// </summary>
        public static string DefaultMessage { get => _default; set => _default = FixMessage(value); }

        public virtual string Status { get { return "Unauthorized"; } }

        public UnauthorizedException() : base(DefaultMessage)
        {
        }

        public UnauthorizedException(string message) : base(FixMessage(message))
        {
        }

        public UnauthorizedException(string message, Exception innerException) : base(FixMessage(message), innerException)
        {
        }

    }

}
