using System;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Names the coordinates class whose calibrations a coordinates declaration describes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CalibrationCollectionAttribute : Attribute
    {
        #region Constructor

        public CalibrationCollectionAttribute(Type coordinatesType)
        {
            CoordinatesType = coordinatesType;
        }

        #endregion

        #region Properties

        public Type CoordinatesType { get; private set; }

        #endregion
    }
}
