/*
 * Plain filter values: FechaRef and Periodo as strings, an optional IdRangoPred, and optional
 * start and end dates.
 */
using System;

namespace dsCore.Tipos
{
    public class FilCon
    {
        public String FechaRef { get; set; }
        public Int32? IdRangoPred { get; set; }
        public DateTime? FechaFin { get; set; }
        public DateTime? FechaInicio { get; set; }
        public String Periodo { get; set; }
    }
}
