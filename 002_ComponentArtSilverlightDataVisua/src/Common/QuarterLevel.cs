/*
 * Splits the span from start to end into quarter TimeNodes, counted from the first day of start's
 * year after the context's fiscal offset is applied. GetMonthsInQuarters sizes each quarter from
 * the calendar's month count for that year. After each fourth quarter the walk snaps back to the
 * next offset year start. Each node's Ordinal is 1 to 4 within its year.
 */
using System;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class QuarterLevel : TimeLevel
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
                while (refDate > start)
                {
                    refDate = calendar.AddYears(refDate, -1);
                }

                // Quarter lengths come from the month count of founding's year, so calendars with
                // 13-month years get uneven quarters.
                int[] mpq = GetMonthsInQuarters(calendar.GetMonthsInYear(calendar.GetYear(founding)));

                // refLimit holds the offset start of the current year and advances a whole year at
                // a time.
                DateTime refLimit = refDate;
                DateTime limit = calendar.AddMonths(refDate, mpq[0]);

                int quarter = 0;
                do
                {
                    if (limit > start)
                    {
                        TimeNode node = new TimeNode(context, TimeUnit.Quarter, refDate, limit) { YearOrdinal = calendar.GetYear(founding), Ordinal = quarter + 1 };
                        nodes.Add(node);
                    }
                    refDate = limit;
                    // After the fourth quarter, refDate jumps to the next offset year start
                    // instead of following the month sums. The month table is also rebuilt for the
                    // new year, whose month count can differ.
                    if (++quarter % 4 == 0)
                    {
                        quarter = 0;
                        founding = calendar.AddYears(founding, 1);
                        mpq = GetMonthsInQuarters(calendar.GetMonthsInYear(calendar.GetYear(founding)));
                        refLimit = calendar.AddYears(refLimit, 1);
                        refDate = refLimit;
                    }
                    limit = calendar.AddMonths(refDate, mpq[quarter]);

                } while (refDate < end || refDate == start);
            }
            catch
            {
            }

            return nodes.ToArray();
        }

        /// <summary>
        /// Spreads a year's months over four quarters. 12 months give 3,3,3,3. With 13 months, the
        /// halves are 6 and 7, giving 3,3 then 3,4, for a total of 13.
        /// </summary>
        private int[] GetMonthsInQuarters(int monthsInYear)
        {
            int[] qpm = new int[4];
            if (monthsInYear % 4 == 0)
            {
                int mpq = monthsInYear / 4;
                for (int i = 0; i < qpm.Length; i++)
                    qpm[i] = mpq;
            }
            else
            {
                double m = monthsInYear / (double)2;
                double l = Math.Floor(m);
                double g = Math.Ceiling(m);
                m = l / (double)2;
                qpm[0] = (int)(Math.Floor(m));
                qpm[1] = (int)(Math.Ceiling(m));
                m = g / (double)2;
                qpm[2] = (int)(Math.Floor(m));
                qpm[3] = (int)(Math.Ceiling(m));
            }
            return qpm;
        }

    }


}
