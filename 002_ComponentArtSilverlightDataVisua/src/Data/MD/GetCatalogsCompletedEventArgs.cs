/*
 * Carries the catalogs a catalog listing returned, with its error and user state. The request is
 * never reported as cancelled, and MdDataSource passes an empty list when it fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class GetCatalogsCompletedEventArgs : AsyncCompletedEventArgs
    {
        #region Constructor

        public GetCatalogsCompletedEventArgs(List<Catalog> catalogs, Exception error, object userState) : base(error, false, userState) { Catalogs = catalogs; }

        #endregion

        #region Properties

        public List<Catalog> Catalogs { get; private set; }

        #endregion
    }
}
