/*
 * Splits the span from start to end into one-month TimeNodes, counted from the first day of
 * start's year after the context's fiscal offset is applied. Each node's Ordinal is the month
 * number and its YearOrdinal is the year, both read from a date that steps one month per node.
 */
using System;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class MonthLevel : TimeLevel
    {
        public override TimeNode[] GetNodes(TimeContext context, DateTime start, DateTime end)
        {
            List<TimeNode> nodes = new List<TimeNode>();
            System.Globalization.Calendar calendar = context.Calendar;

            try
            {
                DateTime refDate = FirstDayOfYear(calendar, start.Date);
                DateTime founding = refDate;
                refDate = context.FiscalOffset.Apply(refDate, calendar);
                // The offset year start is stepped back a whole year at a time until it lies at or
                // before start, so the first month boundary never falls after start.
                while (refDate > start)
                {
                    refDate = calendar.AddYears(refDate, -1);
                }
                DateTime limit = calendar.AddMonths(refDate, 1);
                do
                {
                    // Months that end at or before start are stepped over without a node.
                    if (limit > start)
                        nodes.Add(new TimeNode(context, TimeUnit.Month, refDate, limit) { Ordinal = calendar.GetMonth(founding), YearOrdinal = calendar.GetYear(founding) });
                    refDate = limit;
                    limit = calendar.AddMonths(refDate, 1);
                    founding = calendar.AddMonths(founding, 1);

                } while (refDate < end || refDate == start);
            }
            catch
            {
            }

            return nodes.ToArray();
        }
    }
}
