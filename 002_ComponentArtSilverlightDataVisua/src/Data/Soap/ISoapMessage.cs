namespace ComponentArt.Silverlight.DataVisualization.Data.Soap
{
    /// <summary>
    /// A message that SoapClient posts: its text is the request body.
    /// </summary>
    public interface ISoapMessage
    {
        string SoapAction { get; }

        string ToString();
    }
}
