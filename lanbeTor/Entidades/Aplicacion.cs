/*
 * Data class whose Versiones and AppsInstalacion lists start empty, so code can add to them or
 * loop over them on a new instance without a null check.
 */
using dsCore.Tipos;
using System.Collections.Generic;

namespace lanbeTor.Entidades
{
    public class Aplicacion
    {
        public int IDAplicacion { get; set; }
        public string Nombre { get; set; }
        public string PathImage { get; set; }
        public bool AsociarEmp { get; set; }
        public int IdTipoApp { get; set; }
        public string Plataforma { get; set; }
        public TTipoTransaccion TipoTrans { get; set; }
        public List<VersionAplicacion> Versiones { get; set; } = new List<VersionAplicacion>();
        public List<AppInstalacion> AppsInstalacion { get; set; } = new List<AppInstalacion>();
    }
}
