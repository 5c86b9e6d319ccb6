/*
 * Plain pair of an int id and a Descripcion string.
 */
namespace lanbeTor.Entidades
{
    public class TipoDespliegue
    {
        public int IDTipoDespliegue { get; set; }
        public string Descripcion { get; set; }
    }
}
