/*
 * Reports the children of one member. MdDataSource raises it with the user state that was given to
 * GetChildMembersAsync, through its own event.
 */
using System;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class GetChildMembersCompletedEventArgs : GetMembersCompletedEventArgs
    {
        #region Constructor

        public GetChildMembersCompletedEventArgs(List<Member> members, Exception error, object userState) : base(members, error, userState) { }

        #endregion
    }
}
