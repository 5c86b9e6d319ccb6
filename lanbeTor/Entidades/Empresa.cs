/*
 * Plain data class with two ints and two strings, no attributes.
 */
namespace lanbeTor.Entidades
{
    public class Empresa
    {
        public int IDEmpresa { get; set; }
        public string RazonSocial { get; set; }
        public string Cif { get; set; }
        public int IdEmpresaArticulos { get; set; }
    }
}
