/*
 * Carries the measure groups of the current cube, with error and user state. Each group holds only
 * names and a description, so its Measures stay empty when MdDataSource reports it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class GetMeasureGroupsCompletedEventArgs : AsyncCompletedEventArgs
    {
        #region Constructor

        public GetMeasureGroupsCompletedEventArgs(List<MeasureGroup> measureGroups, Exception error, object userState) : base(error, false, userState) { MeasureGroups = measureGroups; }

        #endregion

        #region Properties

        public List<MeasureGroup> MeasureGroups { get; private set; }

        #endregion
    }
}
