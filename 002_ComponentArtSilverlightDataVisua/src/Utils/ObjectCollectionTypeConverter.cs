/*
 * Collection converter for object items that keeps each parsed string item as the string itself.
 */
namespace ComponentArt.Silverlight.DataVisualization.Utils
{
  public class ObjectCollectionTypeConverter : BaseCollectionTypeConverter<object>
  {
    protected override object StringToValueConvertor(string s)
    {
      return s;
    }
  }
}
