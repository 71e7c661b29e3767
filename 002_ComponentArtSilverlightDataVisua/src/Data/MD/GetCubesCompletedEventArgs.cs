/*
 * Carries the cubes a cube listing returned, with its error and user state. Cancelled is always
 * false, and MdDataSource passes an empty list after a failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class GetCubesCompletedEventArgs : AsyncCompletedEventArgs
    {
        #region Constructor

        public GetCubesCompletedEventArgs(List<Cube> cubes, Exception error, object userState) : base(error, false, userState) { Cubes = cubes; }

        #endregion

        #region Properties

        public List<Cube> Cubes { get; private set; }

        #endregion
    }
}
