/*
 * Plain class in which IdEmpleado is nullable, and Empresas and EquiposVenta are single strings.
 */
namespace lanbeTor.Entidades
{
    public class Vendedor
    {
        public int? IdEmpleado { get; set; }
        public int IdVendedor { get; set; }
        public string Nombre { get; set; }
        public string Empresas { get; set; }
        public string EquiposVenta { get; set; }
    }
}
