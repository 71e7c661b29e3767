using System;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// Provides an exception which occurs when an unexpected element has been encountered in XML.
    /// </summary>
    public class UnexpectedElementException : Exception
    {
        /// <summary>
        /// Message layout: the reason on the first line and "Element name: x" on the second.
        /// </summary>
        private const string CompositeFormat = "{0}\n{1}";
        private const string Message1 = "Unexpected element was encountered.";
        private const string Message2 = "Element name: {0}";

        /// <summary>
        /// Initializes a new instance of the UnexpectedElementException class.
        /// </summary>
        public UnexpectedElementException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the UnexpectedElementException class with the specified element name.
        /// </summary>
        /// <param name="elementName">The unexpected element name.</param>
        public UnexpectedElementException(string elementName) : this(elementName, Message1) { }

        /// <summary>
        /// Initializes a new instance of the UnexpectedElementException class with the specified element name and message.
        /// </summary>
        /// <param name="elementName">The unexpected element name.</param>
        /// <param name="message">The message. Generally, a reason why the exception is encountered.</param>
        public UnexpectedElementException(string elementName, string message) : base(String.Format(CompositeFormat, message, String.Format(Message2, elementName))) { }
        
        /// <summary>
        /// Initializes a new instance of the UnexpectedElementException class with the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message. Generally, a reason why the exception is encountered.</param>
        /// <param name="innerException">An inner exception.</param>
        public UnexpectedElementException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
