/*
 * Defines the exception this library throws for Unity Pro access failures; its text is kept in the
 * settable ErrorMessage property, not passed to the base Exception.
 */
using System;

namespace UnityAccessBrick.Exceptions
{
    public class UnityReaderException : Exception
    {
        public string ErrorMessage
        {
            get;
            set;
        }

        public UnityReaderException()
        {
            ErrorMessage                        = "";
        }

        public UnityReaderException(string message):
            base()
        {
            ErrorMessage                        = message;
        }

    }
}
