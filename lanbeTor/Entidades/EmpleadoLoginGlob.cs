/*
 * Flat record of three ints, two strings and a TipoTrans; NombreCompleto here is a stored,
 * settable string, not computed as on Empleado.
 */
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    public class EmpleadoLoginGlob
    {
        public int IDEmpleadoLoginGlob { get; set; }
        public int IdAppInstalacion { get; set; }
        public int IdEmpleado { get; set; }
        public string NombreCompleto { get; set; }
        public string NombreUsuario { get; set; }
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
