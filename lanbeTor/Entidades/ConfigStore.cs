/*
 * Plain holder for three string settings, all null until set.
 */
namespace lanbeTor.Entidades
{
    public class ConfigStore
    {
        public string CifAplicacion { get; set; }
        public string NombreAplicacion { get; set; }
        public string UrlStore { get; set; }
    }
}
