/*
 * Flat row of three ints and two strings, in which Empresas is a single string and not a list.
 */
namespace lanbeTor.Entidades
{
    public class ConsultaEmpleado
    {
        public int IdEmpleado { get; set; }
        public string Nif { get; set; }
        public string Nombre { get; set; }
        public int IdDepartamento { get; set; }
        public string Empresas { get; set; }

    }
}
