/*
 * Plain holder of a field name, a byte OrdAgr and an operation string.
 */
using System;

namespace dsCore.Tipos
{
    public class CampoAgrupacion
    {
        public String Campo { get; set; }

        public byte OrdAgr { get; set; }

        public String Operacion { get; set; }
    }
}
