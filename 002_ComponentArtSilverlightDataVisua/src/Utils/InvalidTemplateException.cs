using System;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Output a message when a XAML template is invalid.
    /// </summary>
    public class InvalidTemplateException : Exception
    {
        /// <summary>
        /// The message is passed to Exception unchanged.
        /// </summary>
        public InvalidTemplateException(String message)
            : base(message)
        {
        }
    }
}
