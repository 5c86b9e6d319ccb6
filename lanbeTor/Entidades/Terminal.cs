/*
 * Data class whose Activo is computed as the negation of Desactivado, so only Desactivado is
 * stored.
 */
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    public class Terminal
    {
        public int IDTerminal { get; set; }
        public int IdAppInstalacion { get; set; }
        public string CodTerminal { get; set; }
        public string Dispositivo { get; set; }

        public int? IdEmpleado { get; set; }
        public string NombreCompleto { get; set; }
        public bool Global { get; set; }
        public bool Desactivado { get; set; }
        /// <summary>
        /// No setter, so change Desactivado instead: Desactivado true gives Activo false.
        /// </summary>
        public bool Activo { get { return !Desactivado; } }

        public int? IdPropietario { get; set; }
        public string Plataforma { get; set; }
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
