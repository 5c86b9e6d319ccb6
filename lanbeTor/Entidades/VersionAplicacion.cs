/*
 * Data class that Aplicacion keeps a list of in Versiones; RutaArchivo and Observaciones are plain
 * strings.
 */
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    public class VersionAplicacion
    {
        public int IDVersion { get; set; }
        public int IdAplicacion { get; set; }
        public string Descripcion { get; set; }
        public string Observaciones { get; set; }
        public string RutaArchivo { get; set; }
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
