/*
 * Carries members listed by a discover request, with its error and user state. Cancelled is always
 * false; MdDataSource passes an empty list when the request fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class GetMembersCompletedEventArgs : AsyncCompletedEventArgs
    {
        #region Constructor

        public GetMembersCompletedEventArgs(List<Member> members, Exception error, object userState) : base(error, false, userState) { Members = members; }

        #endregion

        #region Properties

        public List<Member> Members { get; private set; }

        #endregion
    }
}
