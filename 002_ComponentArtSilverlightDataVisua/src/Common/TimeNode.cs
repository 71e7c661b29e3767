using System;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// One period of a time level, from Start up to (not including) End.
    /// </summary>
    public class TimeNode
    {
        public TimeNode(TimeContext context, TimeUnit timeUnit, DateTime start, DateTime end)
        {
            Context = context;
            TimeUnit = timeUnit;
            Start = start;
            End = end;
        }

        public TimeContext Context { get; private set; }

        public TimeUnit TimeUnit { get; private set; }

        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }

        /// <summary>
        /// Gets or sets the number of the period within its parent, for example 3 for March or
        /// for the third quarter.
        /// </summary>
        public int Ordinal { get; set; }

        /// <summary>
        /// Gets or sets the year the period is counted in.
        /// </summary>
        public int YearOrdinal { get; set; }

        /// <summary>
        /// Returns the period of the next coarser unit among the context's levels that holds this
        /// period's start, or null at the top.
        /// </summary>
        public TimeNode GetParentNode()
        {
            for (int unit = (int)TimeUnit >> 1; unit > 0; unit >>= 1)
            {
                TimeLevel level;
                if (((TimeUnit)unit & Context.Levels) != TimeUnit.None && Context.LevelMap.TryGetValue((TimeUnit)unit, out level))
                {
                    TimeNode[] nodes = level.GetNodes(Context, Start, Start);
                    return nodes.Length > 0 ? nodes[0] : null;
                }
            }
            return null;
        }

        /// <summary>
        /// Periods are equal when they are of the same unit and span the same time, so that data
        /// items of one period group under one node.
        /// </summary>
        public override bool Equals(object obj)
        {
            TimeNode other = obj as TimeNode;
            return other != null && other.TimeUnit == TimeUnit && other.Start == Start && other.End == End;
        }

        public override int GetHashCode()
        {
            return Start.GetHashCode() ^ End.GetHashCode() ^ (int)TimeUnit;
        }
    }
}
