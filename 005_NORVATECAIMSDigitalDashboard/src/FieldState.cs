/*
 * Plain record of a typed, named string value with a sequence number; fields start empty or zero.
 */
using System;


namespace NORVATEC.AIMS.DigitalDashboard
{
    public class FieldState
    {
        public string Type = string.Empty;
        public string Name = string.Empty;
        public string Value = string.Empty;
        public int Sequence = 0;
    }
}
