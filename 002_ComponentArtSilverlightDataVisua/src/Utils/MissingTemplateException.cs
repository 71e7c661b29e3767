/*
 * Exception for a XAML template part that is missing, with a standard message built from the
 * part's name.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Output a message when a XAML template is missing.
    /// </summary>
    public class MissingTemplateException : Exception
    {
        public MissingTemplateException()
        {
        }

        public MissingTemplateException(String templateChildName)
            : base(String.Format("Template '{0}' is missing from XAML.", templateChildName))
        {
        }

        /// <summary>
        /// When fullMessage is true the argument becomes the whole message; otherwise it is wrapped
        /// the same way as in the one-argument constructor.
        /// </summary>
        public MissingTemplateException(String templateChildName, bool fullMessage)
            : base(fullMessage ? templateChildName : String.Format("Template '{0}' is missing from XAML.", templateChildName))
        {
        }
    }
}
