/*
 * Carries the dimensions a measure group can be sliced by. MdDataSource passes Dimension objects
 * it has already read into its Cube, not new copies, and an empty list on failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class GetMeasureGroupDimensionsCompletedEventArgs : AsyncCompletedEventArgs
    {
        #region Constructor

        public GetMeasureGroupDimensionsCompletedEventArgs(List<Dimension> dimensions, Exception error, object userState) : base(error, false, userState) { Dimensions = dimensions; }

        #endregion

        #region Properties

        public List<Dimension> Dimensions { get; private set; }

        #endregion
    }
}
