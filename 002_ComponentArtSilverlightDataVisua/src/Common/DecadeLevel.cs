/*
 * Splits the span from start to end into ten-year TimeNodes. Decades begin on years divisible by
 * ten and are moved by the context's fiscal offset. The walk begins at or before start, so the
 * decade that holds start is included. Any exception from the calendar ends the walk and returns
 * the nodes gathered so far.
 */
using System;
using System.Collections.Generic;


namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class DecadeLevel : TimeLevel
    {
        public override TimeNode[] GetNodes(TimeContext context, DateTime start, DateTime end)
        {
            List<TimeNode> nodes = new List<TimeNode>();
            System.Globalization.Calendar calendar = context.Calendar;

            try
            {
                DateTime refDate = FirstDayOfYear(calendar, start.Date);
                // Steps back one year at a time to a year divisible by ten; a start in 2013 gives
                // the first day of 2010.
                while (calendar.GetYear(refDate) % 10 != 0)
                {
                    refDate = calendar.AddYears(refDate, -1);
                }
                DateTime founding = refDate;
                refDate = context.FiscalOffset.Apply(refDate, calendar);
                // The fiscal offset can move the boundary past start, so whole decades are taken
                // off until it lies at or before start.
                while (refDate > start)
                {
                    refDate = calendar.AddYears(refDate, -10);
                }
                DateTime limit = calendar.AddYears(refDate, 10);
                do
                {
                    // A decade that ends at or before start is skipped, so only decades
                    // overlapping the span are kept.
                    if (limit > start)
                        nodes.Add(new TimeNode(context, TimeUnit.Decade, refDate, limit) { Ordinal = calendar.GetYear(founding), YearOrdinal = calendar.GetYear(founding) });
                    refDate = limit;
                    limit = calendar.AddYears(refDate, 10);
                    // Ordinal and YearOrdinal take founding's year, which advances by ten with
                    // each node, e.g. 2010, then 2020.
                    founding = calendar.AddYears(founding, 10);

                } while (refDate < end || refDate == start);
            }
            catch
            {
            }

            return nodes.ToArray();

        }
    }
}
