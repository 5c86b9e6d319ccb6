/*
 * Data class whose AppsInstalacion list starts empty, so items can be added on a new instance; the
 * other properties are plain values.
 */
using dsCore.Tipos;
using System.Collections.Generic;

namespace lanbeTor.Entidades
{
    public class Instalacion
    {
        public int IDInstalacion { get; set; }
        public string Descripcion { get; set; }
        public int IdCliente { get; set; }
        public string ClienteNombre { get; set; }
        public string Cif { get; set; }
        public string PswdStore { get; set; }
        public TTipoTransaccion TipoTrans { get; set; }

        public List<AppInstalacion> AppsInstalacion { get; set; } = new List<AppInstalacion>();
    }
}
